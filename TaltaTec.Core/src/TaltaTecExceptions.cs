namespace TaltaTec
{
    using System;

    /// <summary>A value that must be set was null.</summary>
    [Serializable]
    public class TaltaTecUnexpectedNullValueException : TaltaTecException
    {
        public TaltaTecUnexpectedNullValueException(string valueName)
            : base(string.Format("Unexpected null value: {0}", valueName))
        {
        }
    }

    /// <summary>A value was not of the type expected.</summary>
    [Serializable]
    public class TaltaTecIncorrectTypeException : TaltaTecException
    {
        public TaltaTecIncorrectTypeException(string valueName, string expectedType)
            : base(string.Format("{0} is not of type {1}", valueName, expectedType))
        {
        }
    }

    /// <summary>A value was outside its valid range.</summary>
    [Serializable]
    public class TaltaTecOutOfRangeException : TaltaTecException
    {
        public TaltaTecOutOfRangeException(string message)
            : base(string.Format("Value out of range: {0}", message))
        {
        }
    }

    /// <summary>An operation or kind of instrument is not supported.</summary>
    [Serializable]
    public class TaltaTecNotSupportedException : TaltaTecException
    {
        public TaltaTecNotSupportedException(string message)
            : base(string.Format("Not supported: {0}", message))
        {
        }
    }
}
