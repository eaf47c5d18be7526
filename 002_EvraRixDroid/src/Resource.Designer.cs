#pragma warning disable 1591

namespace EvraRix.Droid {
    
    
    /// <summary>
    ///  class containing all references to resources in the
    ///  project.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.1.111")]
    public partial class Resource {
        static Resource() {
            global::Android.Runtime.ResourceIdManager.UpdateIdValues();
        }
    }
}
