/*
 * Serializable exception that carries no message of its own.
 */
using System;

namespace BrateTix
{
    [global::System.Serializable]
    class OpenMPWithMultipleAppdomainsException : Exception
    {
        public OpenMPWithMultipleAppdomainsException() { }

        /// <summary>
        /// This constructor lets the exception be rebuilt from serialized data.
        /// </summary>
        protected OpenMPWithMultipleAppdomainsException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }
    }
}
