namespace TorleTo.SensingDevices
{
    using TorleTo.Interop.PI;
    using TorleTo.SupportServices.Threading;

    /// <summary>
    /// The modulation constraint builder.
    /// </summary>
    internal class ModulationConstraintBuilder : ConstraintBuilder
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ModulationConstraintBuilder"/> class.
        /// </summary>
        /// <param name="hcam">
        /// The hcam.
        /// </param>
        /// <param name="paramId">
        /// The param id.
        /// </param>
        internal ModulationConstraintBuilder(long hcam, ParameterName paramId)
            : base(hcam, paramId, ConstraintType.Modulation)
        {
        }
    
        /// <summary>
        /// ConstraintManager inialization.
        /// </summary>
        /// <param name="mgr">
        /// Input ConstraintManager which is intialized.
        /// </param>
        internal void InitializeConstraintManager(ConstraintManager mgr)
        {
            // The as-cast yields null for any manager that is not a ModulationConstraintManager,
            // and that null is passed to IsValidConstraint.
            ModulationConstraintManager myMgr = mgr as ModulationConstraintManager;
            this.IsValidConstraint("ModulationConstraintBuilder ", myMgr);

            ModulationConstraintStruct[] interopModulationConstraintStruct;
            PicamError retCode = this.InteropCam.GetModulationConstraints(this.handle, paramId, out interopModulationConstraintStruct);
            if (retCode != PicamError.None)
            {
               // If handleError throws, the loop below never runs over an array that was not
               // filled.
               this.handleError("Constraint Factory InitializeConstraintManager - error with setting " + paramId.ToString(), retCode);
            }

            // Each driver struct becomes one ModulationConstraint, kept in the same order; an
            // empty array leaves the manager with no constraints.
            foreach (var element in interopModulationConstraintStruct)
            {          
               myMgr.AddConstraintToCollection(new ModulationConstraint(element));
            }
        }

        /// <summary>
        /// The get constraints.
        /// </summary>
        /// <param name="constraintType">
        /// The constraint type.
        /// </param>
        /// <returns>
        /// The <see cref="ModulationConstraint"/>.
        /// </returns>
        internal ModulationConstraint GetConstraints(ConstraintCategory constraintType)
        {
            ModulationConstraintStruct retArray = new ModulationConstraintStruct();
            PicamError retCode = this.InteropCam.GetModulationConstraint(
                this.handle, ParameterName.CustomModulationSequence, constraintType, out retArray);
            if (retCode != PicamError.None)
            {
                this.handleError("Constraint Factory GetConstraints - error with setting " + ParameterName.CustomModulationSequence.ToString(), retCode);
            }

            // A new wrapper is returned on each call; nothing is cached.
            return new ModulationConstraint(retArray);
        }

       /// <summary>
        /// The get constraint.
        /// </summary>
        /// <param name="modulationConstraintStruct">
        /// The modulation constraint struct.
        /// </param>
        /// <returns>
        /// The <see cref="ModulationConstraint"/>.
        /// </returns>
        internal ModulationConstraint GetConstraint(ModulationConstraintStruct modulationConstraintStruct)
        {
            // This only wraps the given struct and makes no call into the driver.
            return new ModulationConstraint(modulationConstraintStruct);
        }
    }
}
