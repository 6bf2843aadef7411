namespace TorleTo.DataAcquisition
{
    #region Namespace Imports

    using System;
    using System.Runtime.Serialization;
    using System.Security.Permissions;

    #endregion

    /// <summary>
    /// The exception that is thrown when a data acquisition error occurs.
    /// </summary>
    [Serializable]
    public class AcquisitionException : Exception
    {
        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AcquisitionException"/> class.
        /// </summary>
        public AcquisitionException() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="AcquisitionException"/> class.
        /// </summary>
        /// <param name="message">The exception message.</param>
        /// <param name="errors">The identified acquisition errors.</param>
        public AcquisitionException(string message, AcquisitionErrors errors) : base(message)
        {
            // Errors is left at its default value only by the parameterless constructor.
            this.Errors = errors;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AcquisitionException"/> class.
        /// </summary>
        /// <param name="message">The exception message.</param>
        /// <param name="innerException"> The <see cref="Exception"/> instance that caused the current exception.</param>
        /// <param name="errors">The identified acquisition errors.</param>
        public AcquisitionException(string message, Exception innerException, AcquisitionErrors errors) : base(message, innerException)
        {
            this.Errors = errors;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the errors that were identified.
        /// </summary>
        public AcquisitionErrors Errors { get; private set; }

        #endregion

        #region Protected Constructors


        /// <summary>
        /// Initializes a new instance of the <see cref="AcquisitionException"/> class.
        /// </summary>
        /// <param name="info">The serialization information.</param>
        /// <param name="context">The serialization context.</param>
        protected AcquisitionException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // Reads back the value that GetObjectData stores under this key. The key name and the
            // Int64 type must stay in step with GetObjectData, or deserialization fails.
            this.Errors = (AcquisitionErrors)info.GetInt64("Errors");
        }

        #endregion

        #region Public Methods

        /// <inheritdoc/>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The flags are stored as a long so they survive the round trip through the
            // serialization constructor. The base class then adds its own data.
            info.AddValue("Errors", (long) this.Errors);

            base.GetObjectData(info, context);
        }
        #endregion
    }
}
