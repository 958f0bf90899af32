/*
 * Implements the tuning manager and observable interfaces with no effect: every command returns at
 * once and subscriptions are ignored. State queries give fixed answers: dirty and changed are
 * always true, no reboot is required, and no dirty details are given. Value queries for any name
 * return one default TuningValue, so callers receive a non-null value instead of an empty result.
 */
using System;
using System.Collections.Generic;
using Intel.SELRITIA.SystemInformation;
using Intel.SELRITIA.Monitoring;
using Intel.PerfTune.RemotingBoundary2;
using System.Security.Cryptography.X509Certificates;
using Intel.SELRITIA.ServiceFactory;
using Intel.SELRITIA.Logging;

namespace Intel.SELRITIA.Tuning
{
    public class NullTuningManager : ITuningManager, IObservable
    {
        #region ITuningManager

        #region ITuningManager Properties

        public bool IsRebootRequired
        {
            get
            {
                // Always never, since this manager does nothing.
                return false;
            }
        }

        public bool HasChangesSinceLastProposal
        {
            get
            {
                return true;
            }
        }

        #endregion

        #region ITuningManager Methods

        #region Apply Methods

        public void Apply()
        {
            // Do nothing
        }

        #endregion

        #region isDirty Methods

        public bool IsDirty()
        {
            return true;
        }

        public bool IsDirty(string categoryName)
        {
            return true;
        }

        /// <summary>
        /// Returns null even though IsDirty reports true, so a caller that asks for details after
        /// IsDirty must handle a null list.
        /// </summary>
        public List<string> DirtyInfo(string categoryName)
        {
            return null;
        }

        #endregion

        #region GetSupportedValues Methods

        /// <summary>
        /// Builds a new list on each call holding one default-constructed TuningValue, so indexing
        /// [0] on the result always succeeds.
        /// </summary>
        public IList<ITuningValue> GetSupportedValues(string s)
        {
            IList<ITuningValue> invalidTuningValueList = new List<ITuningValue>();
            invalidTuningValueList.Add(new TuningValue());

            return invalidTuningValueList;
        }

        #endregion

        #region Propose Methods

        public void Propose(ITuningObserver o)
        {
            // Do nothing
        }

        public void Propose(ITuningObserver o, bool NeedActivate)
        {
            // Do nothing
        }

        #endregion

        #region Reboot Methods

        public void Reboot()
        {
            // Do nothing
        }

        #endregion

        #region Reset Methods

        public void Reset(string categoryName)
        {
            // Do nothing
        }

        public void ResetAll()
        {
            // Do nothing
        }

        #endregion

        #region Activate Methods

        public void Activate()
        {
            // Do nothing
        }

        #endregion

        #endregion

        #endregion

        #region IObservable members

        public bool HasValue(string s)
        {
            return true;
        }

        public IValue GetValue(string s)
        {
            // Goes through the ITuningManager interface to reuse GetSupportedValues, so every name
            // yields that default TuningValue, a new one on each call.
            return ((ITuningManager)this).GetSupportedValues(s)[0];
        }

        /// <summary>
        /// Subscriptions are dropped, so observers of this manager are never notified.
        /// </summary>
        public void Subscribe(string s, IObserver o)
        {
        }

        public void Unsubscribe(string s, IObserver o)
        {
        }

        public void UnsubscribeAll()
        {
        }

        #endregion
    }
}
