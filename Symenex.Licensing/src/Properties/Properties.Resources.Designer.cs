namespace Symenex.Licensing.Properties
{
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((resourceMan == null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Symenex.Licensing.Properties.Resources", typeof(Resources).Assembly);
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

        internal static string ContractCompanionClientId {
            get {
                return ResourceManager.GetString("ContractCompanionClientId", resourceCulture);
            }
        }

        internal static string ContractCompanionScope {
            get {
                return ResourceManager.GetString("ContractCompanionScope", resourceCulture);
            }
        }

        internal static string DocXtoolsClientId {
            get {
                return ResourceManager.GetString("DocXtoolsClientId", resourceCulture);
            }
        }

        internal static string DocXtoolsCompanionClientId {
            get {
                return ResourceManager.GetString("DocXtoolsCompanionClientId", resourceCulture);
            }
        }

        internal static string DocXtoolsCompanionScope {
            get {
                return ResourceManager.GetString("DocXtoolsCompanionScope", resourceCulture);
            }
        }

        internal static string DocXtoolsScope {
            get {
                return ResourceManager.GetString("DocXtoolsScope", resourceCulture);
            }
        }
    }
}
