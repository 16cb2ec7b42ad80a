/*
 * Defines an exception type with no members of its own; each constructor passes its message, inner
 * exception or serialized data straight to System.Exception.
 */
namespace TaltaTec
{
    [System.Serializable]
    public class TaltaTecException : System.Exception
    {
        #region Constructors & Destructor

        public TaltaTecException()
        {
        }

        public TaltaTecException(string message)
            : base(message)
        {
        }

        public TaltaTecException(string message, System.Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Rebuilds the exception from serialized data during deserialization, paired with the
        /// Serializable attribute above.
        /// </summary>
        protected TaltaTecException(System.Runtime.Serialization.SerializationInfo info,
                                      System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }

        #endregion
    }
}
