using System;

namespace TaltaTec
{
    public class XBeeRadio
    {
        public XBeeRadio( long destinationHigh, long destinationLow )
        {
            DestinationHigh	= destinationHigh;
            DestinationLow	= destinationLow;
        }

        /// <summary>
        /// Only the constructor sets these, so the hash and equality stay fixed while an instance
        /// sits in a hash-based collection.
        /// </summary>
        public long DestinationHigh { get; private set; }
        public long DestinationLow { get; private set; }

        public string FullAddress
        {
            get
            {
                // "X" gives uppercase hex with no padding, so 255 shows as "FF".
                return string.Format( Properties.Resources.XBeeRadio_Radio_Name, DestinationHigh.ToString( "X" ), DestinationLow.ToString( "X" ) );
            }
        }

        #region Object Override

        /// <summary>
        /// Computes a hash value for this <see cref="XBeeRadio"/>.
        /// </summary>
        /// <returns>
        /// A hash value for the current <see cref="XBeeRadio"/> instance.
        /// </returns>
        public override int GetHashCode()
        {
            int hash = 17;
            // The cast keeps only the low 32 bits of each long, and overflow wraps in the default
            // unchecked context. Equal radios still get equal hashes. With High = 0 and Low = 1:
            // 17 * 31 = 527, then 527 * 31 + 1 = 16338.
            hash = hash * 31 + (int)DestinationHigh;
            hash = hash * 31 + (int)DestinationLow;
            return hash;
        }

        /// <summary>
        /// Determines whether the specified object is equal to this <see cref="XBeeRadio"/>.
        /// </summary>
        /// <param name="obj">The object to compare with the current <see cref="XBeeRadio"/>.</param>
        /// <returns>
        /// <c>true</c> if the specified object is equal to the current <see cref="XBeeRadio"/>; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals( object obj )
        {
            if ( ReferenceEquals( null, obj ) )
                return false;
            if ( ReferenceEquals( this, obj ) )
                return true;

            XBeeRadio radioObj = obj as XBeeRadio;

            return radioObj != null && Equals( radioObj );
        }

        /// <summary>
        /// Determines whether the specified radio is equal to this <see cref="XBeeRadio"/>.
        /// </summary>
        /// <param name="radio">The radio to compare with the current <see cref="XBeeRadio"/>.</param>
        /// <returns>
        /// <c>true</c> if the current instance is equal to the specified radio; otherwise, <c>false</c>.
        /// </returns>
        public bool Equals( XBeeRadio radio )
        {
            if ( ReferenceEquals( null, radio ) )
                return false;
            if ( ReferenceEquals( this, radio ) )
                return true;

            return DestinationHigh == radio.DestinationHigh && DestinationLow == radio.DestinationLow;
        }

        public override string ToString()
        {
            // A radio with High = 255 and Low = 1 prints as "0xFF, 0x1".
            return string.Format( "0x{0}, 0x{1}", DestinationHigh.ToString( "X" ), DestinationLow.ToString( "X" ) );
        }

        #endregion //Object Override

        #region Operators

        public static bool operator ==( XBeeRadio a, XBeeRadio b )
        {
            if ( ReferenceEquals( a, b ) )
                return true;

            // Both operands are cast to object so the null checks do not call this operator again,
            // which would recurse without end.
            if ( ( (object)a == null ) || ( (object)b == null ) )
                return false;

            return a.Equals( b );
        }

        public static bool operator !=( XBeeRadio a, XBeeRadio b )
        {
            return !( a == b );
        }

        #endregion //Operators
    }
}
