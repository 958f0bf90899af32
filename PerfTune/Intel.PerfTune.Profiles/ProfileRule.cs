/*
 * Ties a profile ID to a set of named, parameterized conditions and tracks whether the rule is
 * currently active. Each condition name is resolved to a class marked with
 * ProfileConditionAttribute, which is then instantiated, and the rule listens to that instance's
 * Changed event. Adding or removing a condition, toggling Enabled or RequireAll, or a condition
 * change all recompute ActiveState, and StateChanged is raised only when it flips. Mutable state
 * is guarded by theLock, and StateChanged handlers run while that lock is held.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Intel.PerfTune.Instrumentation.Core;
using Intel.PerfTune.RemotingBoundary2;
using Intel.Utilities;

namespace Intel.PerfTune.Profiles
{
    public class ProfileRule :
        MarshalByRefObject,
        IRule,
        IDisposable
    {
        #region Protected Classes
        /// <summary>
        /// Pairs a condition name with its parameter string and the instance created for that name.
        /// The instance is null when no class matches.
        /// </summary>
        protected class ConditionEntry
        {
            #region Constructors
            public ConditionEntry(string name, string parameter)
            {
                Name = name;
                Value = parameter;
                Condition = GetConditionInstance(name);
            }
            #endregion

            #region Public Properties
            public string Name
            {
                get;
                private set;
            }
            public ICondition Condition
            {
                get;
                private set;
            }
            public string Value
            {
                get;
                set;
            }
            public bool IsMatch
            {
                get
                {
                    // An unresolved condition never matches. Each read reruns Evaluate, so the
                    // result reflects the condition's current state, not a cached one.
                    return Condition != null ? Condition.Evaluate(Value) : false;
                }
            }
            #endregion

            #region Private Methods
            private static ICondition GetConditionInstance(string conditionName)
            {
                // Scans the types of this assembly together with every loaded assembly (Union
                // drops duplicates) and keeps those implementing ICondition. It picks the first
                // whose attribute's ConditionName equals the name exactly, case included.
                var detail = (
                            from type in Assembly.GetExecutingAssembly().GetTypes().Union(
                                from asm in AppDomain.CurrentDomain.GetAssemblies()
                                from asmtype in asm.GetTypes()
                                select asmtype)
                            where type
                                    .FindInterfaces(
                                        (itf, param) => itf == (Type)param, typeof(ICondition))
                                    .Any()
                            select new
                            {
                                type = type,
                                attr = Attribute.GetCustomAttribute(type, typeof(ProfileConditionAttribute)) as ProfileConditionAttribute
                            }
                ).Where(c => c.attr != null && c.attr.ConditionName == conditionName).Select(c => c.type).FirstOrDefault();
                if (detail != null)
                {
                    // A new instance is created per entry through the parameterless constructor,
                    // so two rules using the same name get independent conditions.
                    return (ICondition)Activator.CreateInstance(detail);
                }
                else
                {
                    Logger.TraceError("No class found for Condition \"{0}\"", conditionName);
                    return null;
                }
            }
            #endregion
        }
        #endregion

        #region Constructors
        public ProfileRule(ProfileID profileId) : this(profileId, null)
        {
        }

        private Object theLock = new Object();
        public ProfileRule(ProfileID profileId,RuleID ruleId)
        {
            //
            // ValidateProfileID Argument
            //
            if (profileId == null)
            {
                throw new System.ArgumentNullException("profileId");
            }
            // A profile ID whose string form is empty is rejected, as well as a null one.
            if (profileId.ToString().Length < 1)
            {
                throw new System.ArgumentException("Invalid ProfileId");
            }

            //
            // Initialize Member Variables
            //
            ruleProfileId = profileId;
            // A missing rule ID is replaced with a newly created one, so ID is never null.
            this.ruleId = ruleId??new RuleID();

            // New rules start enabled, with priority 1, requiring all conditions. ActiveState
            // starts false and is not evaluated until something changes, so no StateChanged is
            // raised here.
            rulePriority = 1;
            ruleRequireAll = true;
            ruleEnabled = true;

            ruleConditions = new Dictionary<string, ConditionEntry>();
        }
        #endregion

        #region Private Fields
        private readonly ProfileID ruleProfileId;
        private readonly RuleID ruleId;
        private bool ruleEnabled;
        private bool ruleRequireAll;
        private int rulePriority;
        private string ruleName;

        private System.Collections.Generic.Dictionary<string,ConditionEntry> ruleConditions;
        private bool ruleActiveState;
        #endregion

        #region Public Properties
        public ProfileID ProfileID
        {
            get
            {
                lock (theLock)
                {
                    return ruleProfileId;
                }
            }
        }

        public RuleID ID
        {
            get
            {
                lock (theLock)
                {
                    return ruleId;
                }
            }
        }

        public bool Enabled
        {
            get
            {
                lock (theLock)
                {
                    return ruleEnabled;
                }
            }

            set
            {
                lock (theLock)
                {
                    if (ruleEnabled != value)
                    {
                        ruleEnabled = value;
                        CheckActiveState();
                    }
                }
            }
        }

        public int Priority
        {
            get
            {
                lock (theLock)
                {
                    return rulePriority;
                }
            }

            set
            {
                lock (theLock)
                {
                    // Priority is stored without recomputing ActiveState, since it takes no part
                    // in that evaluation.
                    rulePriority = value;
                }
            }
        }

        public System.Collections.Generic.IDictionary<string, string> Conditions
        {
            get
            {
                lock (theLock)
                {
                    // Returns a read-only copy mapping each condition name to its parameter. A
                    // copy already returned does not see later additions or removals.
                    return new ReadOnlyDictionary<string, string>(
                        (from k in ruleConditions
                         select k).ToDictionary
                         (
                            (k) => k.Key,
                            (v) => v.Value.Value
                         ));
                }
            }
        }

        public string DisplayName
        {
            get
            {
                lock (theLock)
                {
                    return ruleName;
                }
            }
            set
            {
                lock (theLock)
                {
                    ruleName = value;
                }
            }
        }

        public bool RequireAll
        {
            get
            {
                lock (theLock)
                {
                    return ruleRequireAll;
                }
            }

            set
            {
                lock (theLock)
                {
                    if (ruleRequireAll != value)
                    {
                        ruleRequireAll = value;
                        CheckActiveState();
                    }
                }
            }
        }

        public bool ActiveState
        {
            get
            {
                lock (theLock)
                {
                    return ruleActiveState;
                }
            }

            // StateChanged fires only on a real transition. It is raised inside the lock, so
            // handlers run on the thread that caused the change while the rule is locked.
            protected set
            {
                lock (theLock)
                {
                    if (ruleActiveState != value)
                    {
                        ruleActiveState = value;
                        if (StateChanged != null)
                        {
                            StateChanged(this, new ProfileRuleStateChangedEventArgs(value));
                        }
                    }
                }
            }
        }
        #endregion

        public void AddCondition(string conditionName,string conditionParam) 
        {
            lock (theLock)
            {
                ConditionEntry c;
                // Re-adding an existing name only replaces its parameter and keeps the existing
                // instance and subscription, so a duplicate never throws.
                if (ruleConditions.TryGetValue(conditionName, out c))
                {
                    c.Value = conditionParam;
                }
                else
                {
                    c = new ConditionEntry(conditionName, conditionParam);
                    // An unresolved condition is still stored, so it appears in Conditions and
                    // ToString, but CheckActiveState ignores it.
                    if (c.Condition != null)
                    {
                        c.Condition.Changed += Condition_Changed;
                    }
                    ruleConditions.Add(conditionName, c);

                }
                CheckActiveState();
            }
        }

        public void RemoveCondition(string conditionName) 
        {
            lock (theLock)
            {
                ConditionEntry c;
                if (ruleConditions.TryGetValue(conditionName, out c))
                {
                    // The condition is detached and disposed before removal, so it stops raising
                    // Changed into this rule.
                    CleanUpCondition(c.Condition);
                    ruleConditions.Remove(conditionName);
                    CheckActiveState();
                }
                else
                {
                    Logger.TraceWarn("Cannot remove condition: {0}", conditionName);
                }
            }
        }
        
        public event EventHandler<ProfileRuleStateChangedEventArgs> StateChanged;

        /// <summary>
        /// Expects the caller to hold theLock, and counts only resolved conditions. Example: with A
        /// matching and B not, RequireAll gives false, otherwise true. With two unresolved entries
        /// and nothing else, it logs "2 Total" and sets false. A disabled rule is always inactive.
        /// </summary>
        private void CheckActiveState()
        {
            if (ruleEnabled)
            {
                var conditionList = from r in ruleConditions.Values where r.Condition != null select r;
                if (conditionList.Count() > 0)
                {
                    ActiveState = (ruleRequireAll) ? conditionList.All(r => r.IsMatch) : conditionList.Any(r => r.IsMatch);
                }
                else
                {
                    Logger.TraceWarn("No Valid Conditions.  ({0} Total)", ruleConditions.Count());
                    ActiveState = false;
                }
            }
            else
            {
                ActiveState = false;
            }
        }

        /// <summary>
        /// Raised from the condition's own event source, so the lock is taken here before
        /// recomputing.
        /// </summary>
        private void Condition_Changed(object sender, EventArgs e)
        {
            lock (theLock)
            {
                CheckActiveState();
            }
        }

        /// <summary>
        /// Unsubscribes from the condition and disposes it if it implements IDisposable; a null
        /// condition is skipped.
        /// </summary>
        private ICondition CleanUpCondition(ICondition cond)
        {
            if (cond != null)
            {
                cond.Changed -= Condition_Changed;
                var disposable = cond as IDisposable;
                if (disposable != null)
                    disposable.Dispose();
            }
            return cond;
        }

        protected virtual void Dispose(bool disposing)
        {
            // Every condition is detached and disposed, then the table is emptied, so a later
            // Dispose finds nothing to clean up.
            if (disposing)
            {
                lock (theLock)
                {
                    var v = from ce in ruleConditions.Values
                            select ce.Condition;
                    foreach (ICondition cond in v)
                    {
                        CleanUpCondition(cond);
                    }
                    ruleConditions.Clear();
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        public override string ToString()
        {
            lock (theLock)
            {
                // Arguments are numbered out of order: {3} is the disabled prefix, {8} the rule ID
                // and {7} the comma-separated condition names. For example, a new unnamed rule
                // with no conditions reads "Unnamed" Rule ... Requires ALL of 0 Conditions ().
                return String.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "{3}\"{0}\" Rule (ID#{8}) for ProfileID = {4} ({1}) [Priority: {2}], Requires {5} of {6} Conditions ({7})",
                    ruleName ?? "Unnamed",
                    ruleActiveState ? "ACTIVE" : "Inactive",
                    rulePriority,
                    ruleEnabled ? "" : "Disabled ",
                    ruleProfileId.ToString(),
                    ruleRequireAll ? "ALL" : "One",
                    ruleConditions.Count,
                    String.Join(", ",
                        ruleConditions.Values.Select(ce => ce.Name.ToString()).ToArray()),
                    ruleId.ToString());
            }
        }
 
    }
}
