using System;

namespace Intel.PerfTune.Profiles
{
    /// <summary>
    /// Names an ICondition class, so that a ProfileRule can create it by that name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class ProfileConditionAttribute : Attribute
    {
        public ProfileConditionAttribute(string conditionName)
        {
            ConditionName = conditionName;
        }

        public string ConditionName
        {
            get;
            private set;
        }
    }
}
