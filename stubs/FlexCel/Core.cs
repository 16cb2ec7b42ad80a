// Stand-in for FlexCel.Core: the value, range and option types that TaltaTec uses with XlsFile.
using System;

namespace FlexCel.Core
{
    /// <summary>A defined name's first cell, 1-based.</summary>
    public class TXlsNamedRange
    {
        public int Top { get; internal set; }
        public int Left { get; internal set; }
    }

    /// <summary>A block of cells, 1-based and inclusive.</summary>
    public class TXlsCellRange
    {
        public TXlsCellRange(int top, int left, int bottom, int right)
        {
            Top = top;
            Left = left;
            Bottom = bottom;
            Right = right;
        }

        public int Top { get; }
        public int Left { get; }
        public int Bottom { get; }
        public int Right { get; }
    }

    /// <summary>Text of a cell that carries formatting runs.</summary>
    public class TRichString
    {
        private readonly string text;

        public TRichString(string text)
        {
            this.text = text;
        }

        public string ToString(IFormatProvider provider)
        {
            return text;
        }

        public override string ToString()
        {
            return text;
        }
    }

    /// <summary>A formula cell; Result is the value last calculated and stored with the file.</summary>
    public class TFormula
    {
        public TFormula(object result)
        {
            Result = result;
        }

        public object Result { get; }
    }

    /// <summary>An error value held in a cell.</summary>
    public enum TFlxFormulaErrorValue
    {
        ErrNull = 0x00,
        ErrDiv0 = 0x07,
        ErrValue = 0x0F,
        ErrRef = 0x17,
        ErrName = 0x1D,
        ErrNum = 0x24,
        ErrNA = 0x2A
    }

    /// <summary>How existing cells make room for inserted ones.</summary>
    public enum TFlxInsertMode
    {
        /// <summary>The copy is written over the destination; no cells move.</summary>
        NoneDown
    }

    /// <summary>File format to save in.</summary>
    public enum TFileFormats
    {
        /// <summary>Chosen from the file name's extension.</summary>
        Automatic
    }
}
