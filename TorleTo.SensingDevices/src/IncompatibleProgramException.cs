/*
 * Declares an exception type that adds no state or behaviour of its own, and passes a message, an
 * inner exception or serialized data straight to System.Exception.
 */
using System;
using System.Runtime.Serialization;
using System.Diagnostics.CodeAnalysis;

namespace TorleTo.SensingDevices
{
   [Serializable]
   public class IncompatibleProgramException : System.Exception
   {
      public IncompatibleProgramException() { }
      public IncompatibleProgramException(string message) : base(message) { }
      public IncompatibleProgramException(string message, Exception innerException) : base(message, innerException) { }
      /// <summary>
      /// Rebuilds the exception from serialized data; it pairs with the Serializable attribute
      /// above.
      /// </summary>
      protected IncompatibleProgramException(SerializationInfo info, StreamingContext context) : base(info, context) { }
   }  // public class IncompatibleProgramException
}  // namespace TorleTo.SensingDevices
