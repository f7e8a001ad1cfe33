namespace HumanRadar.RESX {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class AppResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal AppResources() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("HumanRadar.RESX.AppResources", typeof(AppResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Переопределяет свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string BlueToothOff {
            get {
                return ResourceManager.GetString("BlueToothOff", resourceCulture);
            }
        }
        
        internal static string BlueToothPermission {
            get {
                return ResourceManager.GetString("BlueToothPermission", resourceCulture);
            }
        }
        
        internal static string AppName {
            get {
                return ResourceManager.GetString("AppName", resourceCulture);
            }
        }
        
        internal static string AppNameDescription {
            get {
                return ResourceManager.GetString("AppNameDescription", resourceCulture);
            }
        }
        
        internal static string Units {
            get {
                return ResourceManager.GetString("Units", resourceCulture);
            }
        }
        
        internal static string ContactsToday {
            get {
                return ResourceManager.GetString("ContactsToday", resourceCulture);
            }
        }
        
        internal static string ContactsWeek {
            get {
                return ResourceManager.GetString("ContactsWeek", resourceCulture);
            }
        }
        
        internal static string ContactsTwoDay {
            get {
                return ResourceManager.GetString("ContactsTwoDay", resourceCulture);
            }
        }
        
        internal static string ButtonRadar {
            get {
                return ResourceManager.GetString("ButtonRadar", resourceCulture);
            }
        }
        
        internal static string ButtonAlarm {
            get {
                return ResourceManager.GetString("ButtonAlarm", resourceCulture);
            }
        }
        
        internal static string UpTo2m {
            get {
                return ResourceManager.GetString("UpTo2m", resourceCulture);
            }
        }
        
        internal static string To6m {
            get {
                return ResourceManager.GetString("To6m", resourceCulture);
            }
        }
        
        internal static string More8m {
            get {
                return ResourceManager.GetString("More8m", resourceCulture);
            }
        }
        
        internal static string UpTo6ft {
            get {
                return ResourceManager.GetString("UpTo6ft", resourceCulture);
            }
        }
        
        internal static string To19ft {
            get {
                return ResourceManager.GetString("To19ft", resourceCulture);
            }
        }
        
        internal static string More26ft {
            get {
                return ResourceManager.GetString("More26ft", resourceCulture);
            }
        }
    }
}
