namespace ElementCapture.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ElementCapture.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string BarcodeScannerError {
            get {
                return ResourceManager.GetString("BarcodeScannerError", resourceCulture);
            }
        }

        public static string BarcodeScannerInvalidCode {
            get {
                return ResourceManager.GetString("BarcodeScannerInvalidCode", resourceCulture);
            }
        }

        public static string ButtonCancel {
            get {
                return ResourceManager.GetString("ButtonCancel", resourceCulture);
            }
        }

        public static string ButtonElementTypeChange {
            get {
                return ResourceManager.GetString("ButtonElementTypeChange", resourceCulture);
            }
        }
        
        public static string ButtonModuleFunctionChange {
            get {
                return ResourceManager.GetString("ButtonModuleFunctionChange", resourceCulture);
            }
        }
        
        public static string ButtonOk {
            get {
                return ResourceManager.GetString("ButtonOk", resourceCulture);
            }
        }
        
        public static string ButtonSwVersionChange {
            get {
                return ResourceManager.GetString("ButtonSwVersionChange", resourceCulture);
            }
        }
        
        public static string DeleteProjectQuestion {
            get {
                return ResourceManager.GetString("DeleteProjectQuestion", resourceCulture);
            }
        }
        
        public static string DeleteProjectQuestionTitle {
            get {
                return ResourceManager.GetString("DeleteProjectQuestionTitle", resourceCulture);
            }
        }
        
        public static string Detector {
            get {
                return ResourceManager.GetString("Detector", resourceCulture);
            }
        }
        
        public static string ElementType_Detector {
            get {
                return ResourceManager.GetString("ElementType_Detector", resourceCulture);
            }
        }
        
        public static string ElementType_Feedback {
            get {
                return ResourceManager.GetString("ElementType_Feedback", resourceCulture);
            }
        }
        
        public static string ElementType_Input {
            get {
                return ResourceManager.GetString("ElementType_Input", resourceCulture);
            }
        }
        
        public static string ElementType_Output {
            get {
                return ResourceManager.GetString("ElementType_Output", resourceCulture);
            }
        }

        public static string ElementType_Unknown {
            get {
                return ResourceManager.GetString("ElementType_Unknown", resourceCulture);
            }
        }

        public static string ElementType_Zone {
            get {
                return ResourceManager.GetString("ElementType_Zone", resourceCulture);
            }
        }

        public static string EmailMessage {
            get {
                return ResourceManager.GetString("EmailMessage", resourceCulture);
            }
        }
        
        public static string EmailSubject {
            get {
                return ResourceManager.GetString("EmailSubject", resourceCulture);
            }
        }
        
        public static string ErrorCameraText {
            get {
                return ResourceManager.GetString("ErrorCameraText", resourceCulture);
            }
        }
        
        public static string ErrorDbBusy {
            get {
                return ResourceManager.GetString("ErrorDbBusy", resourceCulture);
            }
        }
        
        public static string ErrorExternalStorageText {
            get {
                return ResourceManager.GetString("ErrorExternalStorageText", resourceCulture);
            }
        }
        
        public static string ErrorInvalidElement {
            get {
                return ResourceManager.GetString("ErrorInvalidElement", resourceCulture);
            }
        }
        
        public static string ErrorInvalidElementTitle {
            get {
                return ResourceManager.GetString("ErrorInvalidElementTitle", resourceCulture);
            }
        }
        
        public static string ErrorNoContentText {
            get {
                return ResourceManager.GetString("ErrorNoContentText", resourceCulture);
            }
        }
        
        public static string ErrorNoContentTitle {
            get {
                return ResourceManager.GetString("ErrorNoContentTitle", resourceCulture);
            }
        }
        
        public static string ErrorPermissionTitle {
            get {
                return ResourceManager.GetString("ErrorPermissionTitle", resourceCulture);
            }
        }
        
        public static string ErrorProjectNumberToLong {
            get {
                return ResourceManager.GetString("ErrorProjectNumberToLong", resourceCulture);
            }
        }
        
        public static string ErrorProjectNumberToLongTitle {
            get {
                return ResourceManager.GetString("ErrorProjectNumberToLongTitle", resourceCulture);
            }
        }
        
        public static string ListCountText {
            get {
                return ResourceManager.GetString("ListCountText", resourceCulture);
            }
        }
        
        public static string LoopElementEdit {
            get {
                return ResourceManager.GetString("LoopElementEdit", resourceCulture);
            }
        }
        
        public static string LoopElementNew {
            get {
                return ResourceManager.GetString("LoopElementNew", resourceCulture);
            }
        }
        
        public static string MenuDelete {
            get {
                return ResourceManager.GetString("MenuDelete", resourceCulture);
            }
        }
        
        public static string MenuEdit {
            get {
                return ResourceManager.GetString("MenuEdit", resourceCulture);
            }
        }
        
        public static string MenuEmail {
            get {
                return ResourceManager.GetString("MenuEmail", resourceCulture);
            }
        }
        
        public static string MenuInfo {
            get {
                return ResourceManager.GetString("MenuInfo", resourceCulture);
            }
        }
        
        public static string MenuNew {
            get {
                return ResourceManager.GetString("MenuNew", resourceCulture);
            }
        }
        
        public static string MenuSave {
            get {
                return ResourceManager.GetString("MenuSave", resourceCulture);
            }
        }
        
        public static string MenuScan {
            get {
                return ResourceManager.GetString("MenuScan", resourceCulture);
            }
        }
        
        public static string MenuSortElement {
            get {
                return ResourceManager.GetString("MenuSortElement", resourceCulture);
            }
        }
        
        public static string MenuSortTime {
            get {
                return ResourceManager.GetString("MenuSortTime", resourceCulture);
            }
        }
        
        public static string ModuleFunction_Detector {
            get {
                return ResourceManager.GetString("ModuleFunction_Detector", resourceCulture);
            }
        }
        
        public static string ModuleFunction_FireDamper {
            get {
                return ResourceManager.GetString("ModuleFunction_FireDamper", resourceCulture);
            }
        }
        
        public static string ModuleFunction_InputOutput {
            get {
                return ResourceManager.GetString("ModuleFunction_InputOutput", resourceCulture);
            }
        }
        
        public static string ModuleFunction_PowerSupply {
            get {
                return ResourceManager.GetString("ModuleFunction_PowerSupply", resourceCulture);
            }
        }
        
        public static string ModuleFunction_SpecialDetector {
            get {
                return ResourceManager.GetString("ModuleFunction_SpecialDetector", resourceCulture);
            }
        }
        
        public static string ModuleFunction_Unknown {
            get {
                return ResourceManager.GetString("ModuleFunction_Unknown", resourceCulture);
            }
        }
        
        public static string ModulNoElements {
            get {
                return ResourceManager.GetString("ModulNoElements", resourceCulture);
            }
        }
        
        public static string ModulPosition {
            get {
                return ResourceManager.GetString("ModulPosition", resourceCulture);
            }
        }
        
        public static string ProjectEdit {
            get {
                return ResourceManager.GetString("ProjectEdit", resourceCulture);
            }
        }
        
        public static string ProjectName {
            get {
                return ResourceManager.GetString("ProjectName", resourceCulture);
            }
        }
        
        public static string ProjectNew {
            get {
                return ResourceManager.GetString("ProjectNew", resourceCulture);
            }
        }
        
        public static string ProjectNumber {
            get {
                return ResourceManager.GetString("ProjectNumber", resourceCulture);
            }
        }
        
        public static string SearchBarLoopElementPlaceholder {
            get {
                return ResourceManager.GetString("SearchBarLoopElementPlaceholder", resourceCulture);
            }
        }
        
        public static string SearchBarProjectPlaceholder {
            get {
                return ResourceManager.GetString("SearchBarProjectPlaceholder", resourceCulture);
            }
        }
        
        public static string SelectElementType {
            get {
                return ResourceManager.GetString("SelectElementType", resourceCulture);
            }
        }
        
        public static string SelectFunctionType {
            get {
                return ResourceManager.GetString("SelectFunctionType", resourceCulture);
            }
        }
        
        public static string Serial {
            get {
                return ResourceManager.GetString("Serial", resourceCulture);
            }
        }
        
        public static string SWVersion_Version1 {
            get {
                return ResourceManager.GetString("SWVersion_Version1", resourceCulture);
            }
        }
        
        public static string SWVersion_Version2 {
            get {
                return ResourceManager.GetString("SWVersion_Version2", resourceCulture);
            }
        }
        
        public static string WarningChangesDiscarded {
            get {
                return ResourceManager.GetString("WarningChangesDiscarded", resourceCulture);
            }
        }
        
        public static string WarningElementExists {
            get {
                return ResourceManager.GetString("WarningElementExists", resourceCulture);
            }
        }
        
        public static string WarningElementNumber {
            get {
                return ResourceManager.GetString("WarningElementNumber", resourceCulture);
            }
        }
        
        public static string WarningProjectName {
            get {
                return ResourceManager.GetString("WarningProjectName", resourceCulture);
            }
        }
        
        public static string WarningProjectNumber {
            get {
                return ResourceManager.GetString("WarningProjectNumber", resourceCulture);
            }
        }
        
        public static string WarningProjectNumberExists {
            get {
                return ResourceManager.GetString("WarningProjectNumberExists", resourceCulture);
            }
        }
        
        public static string WarningSerial {
            get {
                return ResourceManager.GetString("WarningSerial", resourceCulture);
            }
        }
        
        public static string WarningSubElementNumber {
            get {
                return ResourceManager.GetString("WarningSubElementNumber", resourceCulture);
            }
        }
        
        public static string WarningTitle {
            get {
                return ResourceManager.GetString("WarningTitle", resourceCulture);
            }
        }
    }
}
