using System;

namespace DALLEVIK.SCL
{
    /// <summary>
    /// Thrown when a channel, session or sector is used with the wrong protocol or gender.
    /// </summary>
    public class DALLEVIKException : Exception
    {
        public DALLEVIKException(string message) : base(message)
        {
        }
    }
}
