/*
 * Range-constraint counterpart of the modulation manager, generic over the value type T of one
 * camera parameter. The constructor records the handle and parameter, builds a Range
 * ConstraintFactory<T> and fills the cached lists through Initialization. It then calls
 * RegisterRangeChange so that OnRangeConstraintChanged receives native change notices. List reads
 * refill under intPtrLock and return copies, while the Tightest, TightestError and LoosestError
 * properties ask the factory for a new constraint on each read. A change notice becomes a
 * RangeConstraint<T>, raised synchronously on DependentConstraintChangedForDependence and the base
 * typed event, then queued on the dispatcher for DependentRangeConstraintChanged.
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
	public class RangeConstraintManager<T>:ConstraintManager<T>
	{
		#region Class member variables	
		/// <summary>
		/// Kept, with paramId, for RegisterRangeChange, which reads both after the constructor has
		/// set them.
		/// </summary>
		long	cameraHandle;

		readonly Collection<RangeConstraint<T>>	rangeConstraints	= new Collection<RangeConstraint<T>>();
		readonly Collection<Constraint<T>> typedConstraintCollection = new Collection<Constraint<T>>();
		readonly ReadOnlyCollection<RangeConstraint<T>>	readOnlyRangeConstraints;
		readonly ReadOnlyCollection<Constraint<T>> readOnlyTypedConstraintCollection;
		InteropConstraints InteropCam					= new InteropConstraints();
		InteropCameraCallback InteropCamCallBack		= new InteropCameraCallback();
		/// <summary>
		/// Kept in a field so the registered delegate stays reachable for the manager's lifetime; a
		/// delegate referenced only from unmanaged code can be reclaimed by the garbage collector.
		/// </summary>
		Delegate			callBack;
		readonly object		intPtrLock					= new object();
		ParameterName		paramId;

		ConstraintFactory<T>	constraintBuilder;
		#endregion

		#region Events

		public event EventHandler<PropertyChangedEventArgs<RangeConstraint<T>>> DependentRangeConstraintChanged;

		public event EventHandler<PropertyChangedEventArgs<RangeConstraint<T>>> DependentConstraintChangedForDependence;

		#endregion


		#region Class constructor
		internal RangeConstraintManager(Int64 cameraHandle, ParameterName parameterId, SynchronizingDispatcher threadDispatcher):
			base(threadDispatcher)
		{
			// Both fields are set first: the factory below takes paramId, and RegisterRangeChange
			// reads both fields.
			this.paramId = parameterId;
			this.cameraHandle = cameraHandle;
			constraintBuilder = new ConstraintFactory<T>(cameraHandle, paramId, ConstraintType.Range, threadDispatcher);
			readOnlyRangeConstraints = new ReadOnlyCollection<RangeConstraint<T>>(this.rangeConstraints);
			readOnlyTypedConstraintCollection = new ReadOnlyCollection<Constraint<T>>(this.typedConstraintCollection);
			Initialization();
			// Registration follows Initialization, so the lists are filled before this manager can
			// receive a change notice.
			RegisterRangeChange();
		}
		
		#endregion

		internal override void Initialization()
		{
			lock (intPtrLock)
			{
				this.rangeConstraints.Clear();
				this.typedConstraintCollection.Clear();
				this.collectionOfConstraints.Clear();
				// Runs with the lists already emptied; together with AddConstraintToCollection,
				// which appends to all three, this keeps the range, typed and base lists the same
				// length and order.
				this.constraintBuilder.InitializeConstraintManager(this);
			}
		}

		internal void AddConstraintToCollection(RangeConstraint<T> rangeConstraint)
		{
			// intPtrLock is re-entrant, so a caller already holding it on the same thread is not
			// blocked here.
			lock (intPtrLock)
			{
				rangeConstraints.Add(rangeConstraint);
				typedConstraintCollection.Add(rangeConstraint);
				collectionOfConstraints.Add(rangeConstraint);
			}
		}

		internal void RegisterRangeChange()
		{
			// A new delegate is created and stored on each call; a failure code makes handleError
			// throw IOException, which propagates out of the constructor.
			callBack = new CallbackRange(OnRangeConstraintChanged);
			PicamError retCode = InteropCamCallBack.RegisterForDependentRangeConstraintChanged(cameraHandle, paramId, callBack);
			if (retCode != PicamError.None)
				handleError("RangerConstrainManager registerRangeChange() failed", retCode);

		}

		internal void OnRangeConstraintChanged(Int64 cameraHandle, ParameterName parameterId, TorleTo.Interop.PI.RangeConstraintStruct rangeConstraintStruct)
		{
			// Unlike the modulation manager, the constraint is built directly from the struct
			// rather than through the factory.
			RangeConstraint<T> constraint = createRangeConstraint(rangeConstraintStruct);

			var constraintChangeEventArgs = new PropertyChangedEventArgs<RangeConstraint<T>>(constraint);

			var localCallBackEvent = DependentConstraintChangedForDependence;
			if (localCallBackEvent != null)
			{
				localCallBackEvent(this, constraintChangeEventArgs);
			}

			var typedConstrainChangedEventArgs = new PropertyChangedEventArgs<Constraint<T>>(constraint);
			base.OnDependentTypedConstraintChanged(typedConstrainChangedEventArgs);

			// Subscribers are notified only through the dispatcher; with subscribers and no
			// dispatcher, handleError throws after the two synchronous notifications have already
			// run.
			if (DependentRangeConstraintChanged != null)
			{
				if (threadDispatcher != null)
				{
					threadDispatcher.BeginInvoke<PropertyChangedEventArgs<RangeConstraint<T>>>(NotifyConstrainChanged, constraintChangeEventArgs);
				}
				else
				{
					handleError("RangeConstraintManager::OnRangeConstraintChanged NULL", PicamError.UnexpectedError);
				}
			}
		}

		internal void NotifyConstrainChanged(object eventArgs)
		{
			// Reread when the dispatcher delivers the queued call, because subscribers may have
			// left after queuing; arguments of another type arrive as null through the as cast.
			var localEvent = DependentRangeConstraintChanged;
			if (localEvent != null)
			{
				localEvent(this, eventArgs as PropertyChangedEventArgs<RangeConstraint<T>>);
			}
		}

		internal RangeConstraint<T> createRangeConstraint(TorleTo.Interop.PI.RangeConstraintStruct constrainStruct)
		{
			// Every constraint built from a change notice gets the same fixed 1e-06 as its second
			// constructor argument.
			return new RangeConstraint<T>(constrainStruct, 1e-06);
		}

		#region public properties
		public ReadOnlyCollection<RangeConstraint<T>> RangeConstraints
		{
			get
			{
				// Each read rebuilds the collections and returns a copy, so an enumeration in
				// progress keeps the constraints it started with.
				lock (intPtrLock)
				{
					// Initialization takes intPtrLock again; the nested lock on the same thread
					// does not block.
					Initialization();
					return new ReadOnlyCollection<RangeConstraint<T>>(readOnlyRangeConstraints.ToList());
				}
			}
		}

		public RangeConstraint<T> TightestConstraint
		{
			get
			{
				lock (intPtrLock)
				{
					// Each read asks the factory for a new constraint; the result is null if the
					// factory returns a type other than RangeConstraint<T>.
					return constraintBuilder.BuildConstraint(ConstraintCategory.Tightest) as RangeConstraint<T>;
				}
			}
		}

		public RangeConstraint<T> TightestErrorConstraint
		{
			get
			{
				lock (intPtrLock)
				{
					return constraintBuilder.BuildConstraint(ConstraintCategory.TightestError) as RangeConstraint<T>;
				}
			}
		}

		public RangeConstraint<T> LoosestErrorConstraint
		{
			get
			{
				lock (intPtrLock)
				{
					return constraintBuilder.BuildConstraint(ConstraintCategory.LoosestError) as RangeConstraint<T>;
				}
			}
		}
		
		#endregion

		#region private functions
		
		/// <summary>
		/// Same refill-and-copy as RangeConstraints, exposed as Constraint&lt;T&gt; for the base
		/// class.
		/// </summary>
		protected override ReadOnlyCollection<Constraint<T>> GetTypedConstraintCollection()
		{
			lock (intPtrLock)
			{
				Initialization();
				return new ReadOnlyCollection<Constraint<T>>(readOnlyTypedConstraintCollection.ToList());
			}
		}

		protected override Constraint<T> GetTightestTypedConstraint()
		{
			return TightestConstraint;
		}

		protected override Constraint<T> GetTightestErrorTypedConstraint()
		{
			return TightestErrorConstraint;
		}

		protected override Constraint<T> GetLoosestErrorTypedConstraint()
		{
			return LoosestErrorConstraint;
		}

		/// <summary>
		/// Always throws IOException with the message errStr followed by " Error " and the code
		/// name; for example, PicamError.UnexpectedError appends "Error UnexpectedError".
		/// </summary>
		internal void handleError(string errStr, PicamError retCode)
		{
			string strError = string.Format("{0} Error {1}", errStr, retCode.ToString());
			throw new IOException(strError);
		}

		#endregion
	}
}
