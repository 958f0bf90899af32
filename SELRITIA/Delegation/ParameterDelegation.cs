/*
 * Generic base that holds the parameter (PT), the control (CT), a cached control value (T), the
 * client, the auto-apply flag, a lock object and a disposed flag for all delegations. The
 * constructors chain: the parameterless one sets defaults, the parameter/control one stores those
 * two and the flag, and the client overloads add the client and, in the five-argument form, the
 * read-actual-value flag. Dispose calls Disconnect, which drops the parameter, control and lock
 * references. Apply and ResetStateAtBoot do nothing here and are overridden by derived
 * delegations.
 */
using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using Intel.GenericParameters.Input;
using Intel.GenericParameters.ReadOnly;
using Intel.PerfTune.Client;

namespace Intel.SELRITIA.Delegation
{
    public abstract class ParameterDelegation<PT, CT, T> : IParameterDelegation, IDisposable
    {
        #region protected members

        protected PerfTuneClient m_objClient;
        protected PT m_objParameter;
        protected CT m_objControl;
        protected bool m_bAutoApply;
        /// <summary>
        /// Created in the parameterless constructor, which every other constructor reaches through
        /// chaining; derived Dispose overrides lock on it before calling Disconnect, which sets it
        /// to null.
        /// </summary>
        protected object m_objLock;
        protected Boolean m_bDisposed;

        /// <summary>
        /// Value taken from the control and held until Apply writes it to the parameter; the slider
        /// delegation fills it when AutoApply is false and also at construction.
        /// </summary>
        protected T m_objCachedControlValue;

        /// <summary>
        /// True if parameter specifics should be read from actual property (.Value) 
        /// instead of default property (Value.)
        /// </summary>
        protected bool m_bReadActualValue;

        #endregion

        #region public interface
        /// <summary>
        /// When this property is true the new value of the parameter will be set as soon
        /// as the user uses the UI control and changes the value.
        /// When this property is false the new value will not be applied, the value will be
        /// stored in an internal cache. User must call apply to commit the value to the parameter.
        /// </summary>
        public bool AutoApply
        {
            get { return m_bAutoApply; }
            set { m_bAutoApply = value; }
        }



        #endregion

        #region Constructor / Destructor
        /// <summary>
        /// default constructor for derived classes who do not need any initialization for their own members
        /// </summary>
        public ParameterDelegation()
        {
            m_objClient = null;
            m_bAutoApply = false;
            m_objLock = new object();
            m_bDisposed = false;

            this.m_bReadActualValue = false;
        }

        public ParameterDelegation(PT objParameter, CT objControl, bool bAutoApply)
            : this()
        {
            m_objParameter = objParameter;
            m_objControl = objControl;
            m_bAutoApply = bAutoApply;
        }

        /// <summary>
        /// Chains to the three-argument constructor and then to the parameterless one, so
        /// m_bReadActualValue stays false on this path.
        /// </summary>
        public ParameterDelegation(PerfTuneClient objClient, PT objParameter, CT objControl, bool bAutoApply)
            : this(objParameter, objControl, bAutoApply)
        {
            m_objClient = objClient;
        }

        /// <summary>
        /// ParameterDelegation constructor with ReadActualValue option
        /// </summary>
        /// <param name="objClient">PerfTune client</param>
        /// <param name="objParameter">Parameter to use</param>
        /// <param name="objControl">UI Control to use</param>
        /// <param name="bAutoApply">True to apply automatically.</param>
        /// <param name="bReadActualValue">True to use Value instead of ProposedValue</param>
        public ParameterDelegation(PerfTuneClient objClient, PT objParameter, CT objControl, bool bAutoApply, bool bReadActualValue)
            : this(objParameter, objControl, bAutoApply)
        {
            m_objClient = objClient;
            this.m_bReadActualValue = bReadActualValue;
        }

        #endregion

        public virtual void Dispose()
        {
            Disconnect();
        }

        public virtual void Disconnect()
        {
            // The null check makes a second call a no-op, because the first call leaves
            // m_objParameter at default(PT).
            if (m_objParameter != null)
            {
                m_objParameter = default( PT );
                m_objControl = default( CT );
                // Any lock on m_objLock has to be taken before this point, because after
                // Disconnect it is null.
                m_objLock = null;
            }
        }

        public virtual void Apply() { }

        public virtual void ResetStateAtBoot()
        {
        }


    }
}
