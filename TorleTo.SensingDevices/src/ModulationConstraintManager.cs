/*
 * Keeps a cached list of modulation constraints for one camera parameter and reports changes to
 * them. The constructor creates a ConstraintFactory for the handle and parameter and fills the
 * lists through Initialization. It then registers OnModulationConstraintChanged with the interop
 * callback layer and throws IOException if registration fails. List reads and the Tightest,
 * TightestError and LoosestError reads all run under intPtrLock, and list reads refill from the
 * factory each time. A native change notice becomes a ModulationConstraint, which is raised
 * synchronously on DependentConstraintChangedForDependence and the base typed event, then queued
 * through the dispatcher for DependentModulationsConstraintChanged.
 */
#region Using Directives
	using System;
	using System.Collections.ObjectModel;
	using System.IO;
	using System.Linq;

	using TorleTo.Interop.PI;
	using TorleTo.SupportServices;
	using TorleTo.SupportServices.Threading;
#endregion


namespace TorleTo.SensingDevices
{
	public class ModulationConstraintManager:ConstraintManager<ModulationCollection>
	{
		#region Class member variables	
	
		InteropConstraints		InteropCam				= new InteropConstraints();
		InteropCameraCallback	InteropCamCallBack		= new InteropCameraCallback();
		InteropCameraParameterSetting InteropParam		= new InteropCameraParameterSetting();
		/// <summary>
		/// Holding the delegate in a field keeps it reachable for as long as the manager is; a
		/// delegate referenced only from unmanaged code can be reclaimed by the garbage collector.
		/// </summary>
		Delegate				callBack;
		/// <summary>
		/// Guards the three backing lists; ModulationConstraints, the constraint properties,
		/// Initialization and GetTypedConstraintCollection all take it.
		/// </summary>
		readonly object			intPtrLock				= new object();
		ConstraintFactory<ModulationCollection> constraintBuilder;
		readonly Collection<ModulationConstraint>	collectionModulationConstraint = new Collection<ModulationConstraint>();
		readonly Collection<Constraint<ModulationCollection>> typedConstraintCollection = new Collection<Constraint<ModulationCollection>>();
		/// <summary>
		/// Live read-only views over the backing lists, created once in the constructor; they
		/// reflect every Clear and Add, so the public getters copy them before returning.
		/// </summary>
		readonly ReadOnlyCollection<ModulationConstraint>	readOnlyModulationConstraint;
		readonly ReadOnlyCollection<Constraint<ModulationCollection>> readOnlyTypedConstraintCollection;
		
		#endregion
		
		#region Events
		
		/// <summary>
		/// Raised asynchronously through the dispatcher after a change, unlike
		/// DependentConstraintChangedForDependence, which fires synchronously on the thread running
		/// OnModulationConstraintChanged.
		/// </summary>
		public event EventHandler<PropertyChangedEventArgs<ModulationConstraint>> DependentModulationsConstraintChanged;

		public event EventHandler<PropertyChangedEventArgs<ModulationConstraint>> DependentConstraintChangedForDependence;
		
		#endregion


		#region Class constructor
		
		internal ModulationConstraintManager(Int64 cameraHandle, ParameterName parameterId, SynchronizingDispatcher threadDispatcher):
			base(threadDispatcher)
		{
			constraintBuilder = new ConstraintFactory<ModulationCollection>(cameraHandle, parameterId, ConstraintType.Modulation, threadDispatcher);
			readOnlyModulationConstraint = new ReadOnlyCollection<ModulationConstraint>(this.collectionModulationConstraint);
			readOnlyTypedConstraintCollection = new ReadOnlyCollection<Constraint<ModulationCollection>>(this.typedConstraintCollection);
			// Initialization runs before registration, so the lists are populated before this
			// manager can receive a change notice.
			Initialization();
			callBack = new CallbackModulation(OnModulationConstraintChanged);
			// A non-None code makes handleError throw, so construction fails and the manager is
			// never returned.
			PicamError retCode = InteropCamCallBack.RegisterForModulationConstraintChanged(cameraHandle, parameterId, callBack);
			if(retCode !=  PicamError.None)
				handleError("RangerConstrainManager registerRangeChange() failed", retCode);
		}
		
		#endregion
		
		#region Public properties
		
		public ReadOnlyCollection<ModulationConstraint> ModulationConstraints
		{
			// Every read clears and rebuilds the collections and returns a copy, so a caller's
			// earlier enumeration keeps the contents it started with.
			get
			{
				lock (intPtrLock)
				{
					// Initialization takes intPtrLock again; Monitor locks are re-entrant, so the
					// nested lock on the same thread does not block.
					Initialization();
					return new ReadOnlyCollection<ModulationConstraint>(readOnlyModulationConstraint.ToList());
				}
			}
		}

		public ModulationConstraint LoosestErrorConstraint
		{
			get
			{ 
				lock (intPtrLock)
				{
					// Asks the factory for a fresh constraint on each read; the as cast yields
					// null if the factory returns a constraint of another type.
					return constraintBuilder.BuildConstraint(ConstraintCategory.LoosestError) as ModulationConstraint;
				}
			}
		}

		public ModulationConstraint TightestErrorConstraint
		{
			get
			{
				lock (intPtrLock)
				{
					return constraintBuilder.BuildConstraint(ConstraintCategory.TightestError) as ModulationConstraint;
				}
			}
		}

		public ModulationConstraint TightestConstraint
		{
			get
			{
				lock (intPtrLock)
				{
					return constraintBuilder.BuildConstraint(ConstraintCategory.Tightest) as ModulationConstraint;
				}
			}
		}
		
		#endregion
		
		#region Public functions
		
		internal override void Initialization()
		{
			lock (intPtrLock)
			{
				// All three lists are cleared together so the modulation, typed and base lists
				// stay the same length and order, and the factory is handed the manager only after
				// they are empty.
				this.collectionModulationConstraint.Clear();
				this.typedConstraintCollection.Clear();
				this.collectionOfConstraints.Clear();
				this.constraintBuilder.InitializeConstraintManager(this);
			}
		}
		
		/// <summary>
		/// Appends one item to each of the three lists so they stay aligned; unlike the range
		/// manager's version it does not take intPtrLock itself.
		/// </summary>
		internal void AddConstraintToCollection(ModulationConstraint item)
		{
			collectionModulationConstraint.Add(item);
			typedConstraintCollection.Add(item);
			collectionOfConstraints.Add(item);
		}

		#endregion

		
		#region Private functions

		internal void OnModulationConstraintChanged(long cameraHandle, ParameterName parameterId, InteropPicamModulationsConstraint constraintStruct)
		{
			// Converts the native struct to managed form, then lets the factory build the
			// constraint; the as cast leaves null if the result is not a ModulationConstraint, and
			// that null is still passed on in the event arguments.
			ModulationConstraint constraint = constraintBuilder.BuildConstraint(InteropParam.ConvertModulationInteropConstraint(constraintStruct)) as ModulationConstraint;

			var constraintChangeEventArgs = new PropertyChangedEventArgs<ModulationConstraint>(constraint);

			// Copying the delegate first means a subscriber removed between the null check and the
			// call cannot make the invocation hit null.
			var localCallBackEvent = DependentConstraintChangedForDependence;
			if (localCallBackEvent != null)
			{
				localCallBackEvent(this, constraintChangeEventArgs);
			}

			var typedConstrainChangedEventArgs = new PropertyChangedEventArgs<Constraint<ModulationCollection>>(constraint);
			base.OnDependentTypedConstraintChanged(typedConstrainChangedEventArgs);

			// Only queued when someone is subscribed; with subscribers and no dispatcher,
			// handleError throws IOException back into the callback after the two synchronous
			// notifications have already run.
			if (DependentModulationsConstraintChanged != null)
			{
				if (threadDispatcher != null)
				{
					threadDispatcher.BeginInvoke<PropertyChangedEventArgs<ModulationConstraint>>(NotifyConstrainChanged, constraintChangeEventArgs);
				}
				else
				{
					handleError("ThreadDispatcher NULL in OnModulationConstraintChanged()", PicamError.UnexpectedError);
				}
			}
		}

		/// <summary>
		/// Runs when the dispatcher delivers the queued call and rereads the event, since every
		/// subscriber may have left after queuing; arguments of another type arrive as null through
		/// the as cast.
		/// </summary>
		internal void NotifyConstrainChanged(object eventArgs)
		{
			var localEvent = DependentModulationsConstraintChanged;
			if (localEvent != null)
			{
				localEvent(this, eventArgs as PropertyChangedEventArgs<ModulationConstraint>);
			}
		}

		/// <summary>
		/// Same refill-and-copy as ModulationConstraints, typed as
		/// Constraint&lt;ModulationCollection&gt; for the base class.
		/// </summary>
		protected override ReadOnlyCollection<Constraint<ModulationCollection>> GetTypedConstraintCollection()
		{
			lock (intPtrLock)
			{
				Initialization();
				return new ReadOnlyCollection<Constraint<ModulationCollection>>(this.readOnlyTypedConstraintCollection.ToList());
			}
		}
		
		protected override Constraint<ModulationCollection> GetLoosestErrorTypedConstraint()
		{
			return LoosestErrorConstraint;
		}

		protected override Constraint<ModulationCollection> GetTightestErrorTypedConstraint()
		{
			return TightestErrorConstraint;
		}

		protected override Constraint<ModulationCollection> GetTightestTypedConstraint()
		{
			return TightestConstraint;
		}

		/// <summary>
		/// Never returns: it always throws IOException. For example, errStr "ThreadDispatcher NULL
		/// in OnModulationConstraintChanged()" with PicamError.UnexpectedError gives
		/// "ThreadDispatcher NULL in OnModulationConstraintChanged() Error UnexpectedError".
		/// </summary>
		internal void handleError(string errStr, PicamError retCode)
		{
			string strError = string.Format("{0} Error {1}", errStr, retCode.ToString());
			throw new IOException(strError);
		}
		
		#endregion
	}
}
