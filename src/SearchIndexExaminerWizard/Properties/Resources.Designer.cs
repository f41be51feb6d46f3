namespace Belverex.SearchIndexExaminerWizard.Properties {


    /// <summary>
    ///   A strongly-typed resource class for the program's images (blank placeholders).
    /// </summary>
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Belverex.SearchIndexExaminerWizard.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Drawing.Bitmap iaImage {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("iaImage")));
            }
        }
        
        internal static global::System.Drawing.Bitmap stop_48 {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("stop_48")));
            }
        }
    }
}
