using System;
using System.Collections.ObjectModel;
using TorleTo.Interop.PI;

namespace TorleTo.SensingDevices {
    /// <summary>
    /// Non-generic base so a constraint can be checked with an object value when T is not known at
    /// the call site.
    /// </summary>
    public abstract class Constraint {
        private ConstraintScope scope;
        private ConstraintSeverity severity;
        /// <summary>
        /// Validates whether a value meets this constraint.
        /// </summary>
        /// <param name="value">
        /// The value to validate; must be of the same type as T of this
        /// Constraint.
        /// </param>
        /// <returns><see langword="true" /> if the value meets the constraint; otherwise,
        /// <see langword="false"/>.</returns>
        protected abstract bool DoIsValid( object value );

        internal Constraint( ConstraintSeverity _severity, ConstraintScope _scope ) {
            scope = _scope;
            severity = _severity;
        }

        /// <summary>
        /// Gets the scope of this constraint.
        /// </summary>
        public ConstraintScope Scope {
            get { return this.scope; }
        }

        /// <summary>
        /// Gets the severity, if violated, of this constraint.
        /// </summary>
        public ConstraintSeverity Severity {
            get { return this.severity; }
        }
        /// <summary>
        /// Validates whether a value meets this constraint.
        /// </summary>
        /// <param name="value">
        /// The value to validate.
        /// </param>
        /// <returns><see langword="true" /> if the value meets the constraint; otherwise,
        /// <see langword="false"/>.</returns>
        public bool IsValid( object value ) {
            return DoIsValid( value );
        }
    }

    /// <summary>
    /// Defines a set of valid values that a <see cref="Parameter{T}" />does
    /// or may have.
    /// </summary>
    /// <typeparam name="T">
    /// The type of values supported by this constraint.
    /// </typeparam>
    public abstract class Constraint<T> : Constraint {

        protected abstract bool DoIsValid( T value );

        /// <summary>
        /// Initializes a new <see cref="Constraint{T}" /> object.
        /// </summary>
        /// <param name="constrainStruct">
        /// CollectionConstraintStruct of XmlConstraint class
        /// </param>
        internal Constraint( CollectionConstraintStruct constrainStruct )
            : base( (ConstraintSeverity)constrainStruct.severity, (ConstraintScope)constrainStruct.scope ) {
        }

        internal Constraint( RangeConstraintStruct constrainStruct )
            : base( (ConstraintSeverity)constrainStruct.severity, (ConstraintScope)constrainStruct.scope ) {
        }

        internal Constraint( RegionsOfInterestConstraintStruct constrainStruct )
            : base( (ConstraintSeverity)constrainStruct.severity, (ConstraintScope)constrainStruct.scope ) {
        }

        internal Constraint( PulseConstraintStruct constrainStruct )
            : base( (ConstraintSeverity)constrainStruct.severity, (ConstraintScope)constrainStruct.scope ) {
        }

        internal Constraint( ModulationConstraintStruct constrainStruct )
            : base( (ConstraintSeverity)constrainStruct.severity, (ConstraintScope)constrainStruct.scope ) {
        }

        /// <summary>
        /// Validates whether a value meets this constraint.
        /// </summary>
        /// <param name="value">
        /// The value to validate.
        /// </param>
        /// <returns><see langword="true" /> if the value meets the constraint; otherwise,
        /// <see langword="false"/>.</returns>
        public bool IsValid( T value ) {
            return DoIsValid( value );
        }

        /// <summary>
        /// Validates whether a value meets this constraint.
        /// </summary>
        /// <param name="value">
        /// The value to validate; must be of the same type as T of this
        /// Constraint.
        /// </param>
        /// <returns><see langword="true" /> if the value meets the constraint;
        /// otherwise, <see langword="false" />.</returns>
        /// <exception cref="ArgumentNullException">value is <see langword="null" />.</exception>
        /// <exception cref="ArgumentException">value is not of type T.</exception>
        protected override bool DoIsValid( object value ) {
            // An unboxing cast. A null value for a value-type T, or a value of the wrong type,
            // throws here instead of returning false.
            return IsValid( (T)value );
        }
    }
    /// <summary>
    /// Defines the valid values that a <see cref="Parameter{T}" />
    /// does or may have.
    /// </summary>
    /// <typeparam name="T">
    /// The type of values supported by this constraint.
    /// </typeparam>
    public class CollectionConstraint<T> : Constraint<T> {

        private readonly ReadOnlyCollection<T> readOnlyCollectionConstraint;

        private readonly Collection<T> collectionConstraints = new Collection<T>();

        /// <summary>
        /// Still holds default(T) when the branches below run, so the branch taken depends on T's
        /// default value, not on the native data.
        /// </summary>
        private T value;

        internal CollectionConstraint( CollectionConstraintStruct collectionConstrain )
            : base( collectionConstrain ) {
            //conversion from double to T
                            if( value is double ) {
                                foreach(double d in collectionConstrain.valuesArray)
                                {
                                    this.value = ( T )( object )d;
                                    collectionConstraints.Add( this.value );
                                }
                            } else if( value.GetType().IsEnum || value is int ) {
                                foreach(double d in collectionConstrain.valuesArray)
                                {
                                    this.value = ( T )( object ) Convert.ToInt32(d);
                                    collectionConstraints.Add( this.value );
                                }
                            } else if( value is long ) {
                                foreach(double d in collectionConstrain.valuesArray)
                                {
                                    this.value = ( T )( object ) Convert.ToInt64(d);
                                    collectionConstraints.Add( this.value );
                                }
                            } else if( value is bool ) {
                                foreach(double d in collectionConstrain.valuesArray)
                                {
                                    // Any non-zero double becomes true, so 0 and 1 map to false
                                    // and true.
                                    this.value = ( T )( object ) Convert.ToBoolean(d);
                                    collectionConstraints.Add( this.value );
                                }
                            }
                            // If T matches no branch, the list stays empty and every value then
                            // fails validation.
                            this.readOnlyCollectionConstraint = new ReadOnlyCollection<T>( collectionConstraints );
                }

        /// <summary>
        /// Gets the collection of valid values.
        /// </summary>
        /// <value>
        /// A read-only collection of valid values.
        /// </value>
        public ReadOnlyCollection<T> ValidValues {
            get { return readOnlyCollectionConstraint; }
        }

        protected override bool DoIsValid( T value ) {
            // Exact match via default equality, so a double must equal an allowed value bit for
            // bit. Example: 0.1 + 0.2 does not match 0.3.
            return this.collectionConstraints.Contains( value );
        }

    }
}
