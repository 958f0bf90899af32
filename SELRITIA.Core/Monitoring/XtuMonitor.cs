/*
 * Polls XTU monitors and attached IObservable sources on a background thread and pushes changed
 * values to subscribed observers. Monitor IDs found at construction are the primary keys.
 * Subscriptions to any other ID are forwarded to every attached observable and tracked as
 * supplemental keys. On each pass, GetValue asks XTU first and then the attached observables in
 * attach order. Each result is compared with the last dispatched value, so observers are told only
 * of changes. The polling thread starts on a subscription and is aborted by UnsubscribeAll, or by
 * Unsubscribe once nothing remains to poll.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Logging = Intel.SELRITIA.Logging;
using XTU = Intel.PerfTune.RemotingBoundary2;

namespace Intel.SELRITIA.Monitoring
{
	/// <summary>
	///     This object represents a polling mechanism for metrics provided by the 
	///     Extreme Tuning Utility.
	/// </summary>
	internal class XtuMonitor : IObservable
	{
		#region Fields
		/// <summary>
		/// Milliseconds slept after each full pass over primary and supplemental keys. Each key is
		/// therefore read roughly every half second plus the time the pass itself takes.
		/// </summary>
		const int _POLLINTERVAL = 500;

		#region _ObserverDictionary
		/// <summary>
		///     This dictionary maps Monitor IDs to IObservers that are interested in them. All 
		///     keys (which represent available and valid Monitors) will be polled, and any value 
		///     or error therein will be dispatched to the subscribed Observers.
		/// </summary>
		private IDictionary<string, List<IObserver>> _ObserverDictionary;
		#endregion

		#region _MonitorValueDictionary
		/// <summary>
		/// Last value dispatched for each key. The constructor seeds every XTU monitor with 0, and
		/// supplemental keys are added on their first successful read.
		/// </summary>
		private IDictionary<string, IValue> _MonitorValueDictionary;
		#endregion

		#region _MonitorDictionary
		/// <summary>
		///     This dictionary maps unique Monitor IDs to their corresponding Monitor objects in 
		///     the XTU subsystem.
		/// </summary>
		private IDictionary<string, XTU.IMonitor> _MonitorDictionary;
		#endregion

		#region _SupplementalObserverDictionary
		/// <summary>
		/// Observer lists for IDs that are not XTU monitors. Subscribe fills them, and Poll reads
		/// their values through the attached observables.
		/// </summary>
		private IDictionary<string, List<IObserver>> _SupplementalObserverDictionary;
		#endregion

		#region _ServiceReference
		/// <summary>
		///     This object holds a reference to the initialized XTU IService object. 
		///     In the absence of this IService, this object cannot function.
		/// </summary>
		private XTU.IService _ServiceReference;
		#endregion

		#region _PollingThread
		/// <summary>
		///     This thread is kicked off upon the first IObserver's subscription request to 
		///     this object.
		/// </summary>
		private Thread _PollingThread;
		#endregion

		#region _ObservableList
		/// <summary>
		/// Secondary value sources. TryGetValue consults them in list order, and Subscribe and
		/// Unsubscribe forward non-monitor IDs to each of them.
		/// </summary>
		private IList<IObservable> _ObservableList;
		#endregion
		#endregion 


		#region XtuMonitor()
		/// <summary>
		///     This constructor uses an IService reference to the XTU subsystem to build the 
		///     MonitorDictionary, and initializes the polling thread.
		/// </summary>
		/// <param name="service">
		///     A non-null IService reference to the XTU subsystem.
		/// </param>
		public XtuMonitor(XTU.IService service)
		{
			_ServiceReference = service;
			_ObserverDictionary = new Dictionary<string, List<IObserver>>();
			_MonitorDictionary = new Dictionary<string, XTU.IMonitor>();
			_MonitorValueDictionary = new Dictionary<string, IValue>();
			_ObservableList = new List<IObservable>();
			_SupplementalObserverDictionary = new Dictionary<string, List<IObserver>>();

			try
			{
				foreach (XTU.IMonitor monitor in _ServiceReference.Monitoring.Monitors)
				{
					// A duplicate monitor ID makes Add throw, which ends loading through the catch
					// below. Monitors added before the failure stay usable.
					_MonitorDictionary.Add((monitor.ID).ToString(), monitor);
					_ObserverDictionary.Add((monitor.ID).ToString(), new List<IObserver>());
					_MonitorValueDictionary.Add((monitor.ID).ToString(), new MonitorValue((monitor.ID).ToString(), null, 0.0M));
				}
			}
			catch
			{
				Logging.LoggingManager.Post( Logging.AlertType.Warning, "XtuMonitorException", "Cannot connect to XTU monitors" );
			}

			// The thread is only created here; Subscribe starts it.
			_PollingThread = new Thread(new ThreadStart(Poll));
			_PollingThread.IsBackground = true;
		}
		#endregion


		#region Attach()
		public void Attach(IObservable o)
		{
			if (o == null)
			{
				throw new ArgumentNullException("o");
			}

			// Attaching the same observable twice leaves a single entry.
			if (!_ObservableList.Contains(o))
			{
				_ObservableList.Add(o);
			}
		}
		#endregion

		#region Detach()
		public void Detach(IObservable o)
		{
			if (_ObservableList.Contains(o))
			{
				_ObservableList.Remove(o);
			}
		}
		#endregion

		#region TryGetValue()
		/// <summary>
		/// Reads one XTU monitor on demand by asking the service for just that ID. An unknown ID,
		/// or any exception from the service or BuildMonitorValue, gives false with a null value.
		/// </summary>
		private bool TryGetMonitorValue(string s, out IValue value)
		{
			if (!_MonitorDictionary.ContainsKey(s))
			{
				value = null;
				return false;
			}

			try
			{
				XTU.IMonitor monitor = _MonitorDictionary[s];
				IList<XTU.MonitorID> monitors = new List<XTU.MonitorID>();
				monitors.Add(monitor.ID);
				Intel.PerfTune.RemotingBoundary2.MonitorEventArgs args = _ServiceReference.Monitoring.GetMonitorValues(monitors);

				value = MonitorValue.BuildMonitorValue( monitor, args );
			}
			catch
			{
				value = null;
				return false;
			}

			return true;
		}

		/// <summary>
		/// Asks the attached observables in order and stops at the first non-null value. An
		/// exception from any observable ends the search with false, so later observables are not
		/// tried. An empty list also gives false.
		/// </summary>
		private bool TryGetValue(string s, out IValue e)
		{
			if (_ObservableList.Count == 0)
			{
				e = null;
				return false;
			}

			// Iterates a copy of the list, so Attach or Detach during the loop does not invalidate
			// this enumeration.
			List<IObservable> list = _ObservableList.ToList<IObservable>();
			bool retval = false;
			e = null;

			foreach (IObservable o in list)
			{
				try
				{
					e = o.GetValue(s);
					if (e == null)
					{
						continue;
					}
				}
				catch
				{
					e = null;
					retval = false;
					break;
				}

				retval = true;
				break;
			}

			if (retval == false)
			{
				e = null;
			}

			return retval;
		}
		#endregion

		#region Poll()
		/// <summary>
		/// Loops until aborted. Each pass copies the key sets, reads every key, notifies on change,
		/// then sleeps. Any exception other than ThreadAbortException is logged, and the next pass
		/// starts without the sleep.
		/// </summary>
		private void Poll()
		{
			bool run = true;
			while (run)
			{
				try
				{
					List<string> keys;
					lock (_ObserverDictionary)
					{
						keys = _ObserverDictionary.Keys.ToList<string>();
					}

					foreach (string key in keys)
					{
						IValue value = GetValue(key);

						// Example: a primary key is seeded with 0, so a first reading of 0 sends
						// nothing, while a later 1.5 differs and is dispatched. A null reading
						// never replaces the stored value.
						if (!_MonitorValueDictionary.ContainsKey(key) || (value != null && _MonitorValueDictionary[key].Value != value.Value))
						{
							_MonitorValueDictionary[key] = value;
							Notify(_ObserverDictionary[key], value);
						}
						// Yields the rest of the time slice between keys.
						Thread.Sleep(0);
					}

					lock(_SupplementalObserverDictionary)
					{
						keys = _SupplementalObserverDictionary.Keys.ToList<string>();
					}

					foreach (string key in keys)
					{
						// An empty key, or one no longer in the dictionary, ends this pass over
						// supplemental keys.
						if (string.IsNullOrEmpty(key) || !_SupplementalObserverDictionary.ContainsKey(key))
						{
							break;
						}

						IValue value;
						if (TryGetValue(key, out value))
						{
							lock(_SupplementalObserverDictionary)
							{
								// The first successful read of a supplemental key always notifies,
								// because there is no earlier value to compare.
								if (!_MonitorValueDictionary.ContainsKey(key))
								{
									_MonitorValueDictionary.Add(key, value);
									Notify(_SupplementalObserverDictionary[key], value);
								}
								else if (_MonitorValueDictionary[key].Value != value.Value)
								{
									_MonitorValueDictionary[key] = value;
									Notify(_SupplementalObserverDictionary[key], value);
								}
							}
						}

						Thread.Sleep(0);
					}

					Thread.Sleep(_POLLINTERVAL);
				}
				catch (ThreadAbortException)
				{
					// Raised by Thread.Abort in Unsubscribe or UnsubscribeAll; clearing run ends
					// the loop.
					run = false;
				}
				catch (Exception e)
				{
					Logging.LoggingManager.Post( Logging.AlertType.Alert, "XtuMonitor::Poll", e );
				}
			}
		}
		#endregion

		#region Notify()
		/// <summary>
		/// Calls the value-less Notify on each observer. A failure in one observer is logged and
		/// does not stop the rest.
		/// </summary>
		private void Notify(List<IObserver> list)
		{
			if (list == null)
			{
				Logging.LoggingManager.Post( Logging.AlertType.Debug, "XtuMonitor::Notify", "Null observer list" );
				return;
			}

			foreach (IObserver o in list)
			{
				try
				{
					o.Notify(this);
				}
				catch (Exception e)
				{
					Logging.LoggingManager.Post( Logging.AlertType.Warning, 
                        "XtuMonitor::Notify(List<IObserver>)",
                        string.Format("Observer named '{0}' failed to accept Notify() - exception to follow."
                        , o.Name));
					Logging.LoggingManager.Post( Logging.AlertType.Warning, "XtuMonitor::Notify(List<IObserver>)", e );
				}
			}
		}

        /// <summary>
        /// Copies the list under the same lock Subscribe and Unsubscribe take on it. Observers can
        /// therefore be added or removed while notifications run on the copy.
        /// </summary>
        private void Notify(List<IObserver> list, IValue value)
        {
			List<IObserver> snapshot;
			lock (list)
			{
				snapshot = list.ToList();
			}
			foreach (IObserver o in snapshot)
			{
				Notify(o, value);
			}
        }

		/// <summary>
		/// Wraps the single value in a list for IObserver.Notify. An observer's exception is logged
		/// as two warnings, its name and then the exception, and never reaches the polling loop.
		/// </summary>
		private void Notify(IObserver o, IValue value)
		{
            try
            {
                IList<IValue> val = new List<IValue>();
            	val.Add(value);
                o.Notify(this, val );
            }
            catch (Exception e)
            {
                Logging.LoggingManager.Post( Logging.AlertType.Warning, 
                    "XtuMonitor::Notify(IObserver, IValue)",
                    string.Format("Observer named '{0}' failed to accept Notify(...) - exception to follow.",
                    o.Name));
                Logging.LoggingManager.Post( Logging.AlertType.Warning, "XtuMonitor::Notify(IObserver, IValue)", e );
            }
		}
		#endregion

		#region Subscribe()
		/// <summary>
		/// For an XTU monitor ID, each call adds the observer to that monitor's list. Any other ID
		/// is forwarded to every attached observable and recorded once in the supplemental list.
		/// </summary>
		public void Subscribe(string s, IObserver o)
		{
			if (_ObserverDictionary.ContainsKey(s))
			{
				lock ( _ObserverDictionary[s] )
				{
					_ObserverDictionary[s].Add(o);
				}
			}
			else
			{
				foreach (IObservable observable in _ObservableList)
				{
					observable.Subscribe(s, o);
				}
				lock (_SupplementalObserverDictionary)
				{
					if (!_SupplementalObserverDictionary.ContainsKey(s))
					{
						_SupplementalObserverDictionary.Add(s, new List<IObserver>());
					}
				}
				lock ( _SupplementalObserverDictionary[s] )
				{
					if (!_SupplementalObserverDictionary[s].Contains(o))
					{
						_SupplementalObserverDictionary[s].Add(o);
					}
				}
			}

			// The thread starts on the first subscription. A Thread object cannot be restarted, so
			// a new one is created after an abort.
			lock (_MonitorDictionary)
			{
				// The surrounding lock keeps concurrent Subscribe calls from both starting the
				// same thread.
				if (!_PollingThread.IsAlive)
				{
					if ((_PollingThread.ThreadState & ThreadState.Unstarted) == 0)
					{
						_PollingThread = new Thread(new ThreadStart(Poll));
						_PollingThread.IsBackground = true;
					}
					_PollingThread.Start();
				}
			}
		}
		#endregion

		#region Unsubscribe()
		/// <summary>
		/// Mirrors Subscribe. Monitor IDs drop the observer from their list. Other IDs forward to
		/// each attached observable, ignoring its exceptions, then drop the observer from the
		/// supplemental list. The key itself stays in either dictionary.
		/// </summary>
		public void Unsubscribe(string s, IObserver o)
		{
			if (_ObserverDictionary.ContainsKey(s))
			{
				if (_ObserverDictionary[s].Contains(o))
				{
					lock (_ObserverDictionary[s])
					{
						_ObserverDictionary[s].Remove(o);
					}
				}
			}
			else
			{
				foreach (IObservable observable in _ObservableList)
				{
					try
					{
						observable.Unsubscribe(s, o);
					}
					catch
					{ }
				}
				if( _SupplementalObserverDictionary.ContainsKey( s ) )
				{
					lock( _SupplementalObserverDictionary[s] )
					{
						if( _SupplementalObserverDictionary[s].Contains( o ) )
						{
							_SupplementalObserverDictionary[s].Remove( o );
						}
					}
				}
			}

			// The thread stops only when no monitor keys exist and no supplemental observers
			// remain. Removing the last observer leaves a monitor key in place, so this seldom fires.
			bool supplementalEmpty;
			lock (_SupplementalObserverDictionary)
			{
				// All returns true for an empty set, so a cleared supplemental dictionary also
				// counts as empty.
				supplementalEmpty = _SupplementalObserverDictionary.Values.All(l => l.Count == 0);
			}
			if (_ObserverDictionary.Keys.Count == 0 && supplementalEmpty)
			{
				// Join blocks the caller until Poll has left its loop.
				_PollingThread.Abort();
				_PollingThread.Join();
			}
		}
		#endregion

		#region UnsubscribeAll()
		/// <summary>
		/// Stops polling before clearing, so Poll is not reading the collections while they change.
		/// It then cascades UnsubscribeAll to attached observables and detaches them. Monitor keys
		/// and stored values remain, so a later Subscribe reuses them on a fresh thread.
		/// </summary>
		public void UnsubscribeAll()
		{
			if (_PollingThread.IsAlive )
			{
				_PollingThread.Abort();
				_PollingThread.Join();
			}

			foreach (IObservable observable in _ObservableList)
			{
				observable.UnsubscribeAll();
			}

			lock(_ObservableList)
			{
				_ObservableList.Clear();
			}

			lock (_SupplementalObserverDictionary)
			{
				_SupplementalObserverDictionary.Clear();
			}

			lock (_ObserverDictionary)
			{
				foreach (List<IObserver> list in _ObserverDictionary.Values)
				{
					lock (list)
					{
						list.Clear();
					}
				}
			}
		}
		#endregion

		#region HasValue
		/// <summary>
		/// Performs a full live read, including a call to the XTU service, rather than checking
		/// stored values.
		/// </summary>
		public bool HasValue(string s)
		{
			return GetValue(s) != null;
		}
		#endregion

		#region GetValue()
		/// <summary>
		/// XTU monitors take precedence. Attached observables are asked only when the ID is not a
		/// monitor or its read failed.
		/// </summary>
		public IValue GetValue(string s)
		{
			IValue value;

			if (TryGetMonitorValue(s, out value) || TryGetValue(s, out value))
			{
				return value;
			}

			return null;
		}
		#endregion
	}
}
