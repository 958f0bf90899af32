namespace Intel.SELRITIA
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Intel.SELRITIA.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string Error
        {
            get
            {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }

        internal static string PerfmonAccessIssue
        {
            get
            {
                return ResourceManager.GetString("PerfmonAccessIssue", resourceCulture);
            }
        }

        internal static string PerfmonDisabled
        {
            get
            {
                return ResourceManager.GetString("PerfmonDisabled", resourceCulture);
            }
        }

        internal static string PerfMonError
        {
            get
            {
                return ResourceManager.GetString("PerfMonError", resourceCulture);
            }
        }

        internal static string PerfmonInvalid
        {
            get
            {
                return ResourceManager.GetString("PerfmonInvalid", resourceCulture);
            }
        }

        internal static string PerfmonNotSupported
        {
            get
            {
                return ResourceManager.GetString("PerfmonNotSupported", resourceCulture);
            }
        }

        internal static string PerfmonUnknownError
        {
            get
            {
                return ResourceManager.GetString("PerfmonUnknownError", resourceCulture);
            }
        }
    }
}
