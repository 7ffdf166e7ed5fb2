namespace SpordiaGeneralStatistics.Properties {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SpordiaGeneralStatistics.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string AVERAGE_DISTANCE_EN {
            get {
                return ResourceManager.GetString("AVERAGE_DISTANCE_EN", resourceCulture);
            }
        }
        
        internal static string AVERAGE_DISTANCE_SK {
            get {
                return ResourceManager.GetString("AVERAGE_DISTANCE_SK", resourceCulture);
            }
        }
        
        internal static string AVERAGE_SPEED_EN {
            get {
                return ResourceManager.GetString("AVERAGE_SPEED_EN", resourceCulture);
            }
        }
        
        internal static string AVERAGE_SPEED_SK {
            get {
                return ResourceManager.GetString("AVERAGE_SPEED_SK", resourceCulture);
            }
        }
        
        internal static string AVERAGE_TIME_EN {
            get {
                return ResourceManager.GetString("AVERAGE_TIME_EN", resourceCulture);
            }
        }
        
        internal static string AVERAGE_TIME_SK {
            get {
                return ResourceManager.GetString("AVERAGE_TIME_SK", resourceCulture);
            }
        }
        
        internal static string CYCLING_SWITCH_TOOL_TIP_EN {
            get {
                return ResourceManager.GetString("CYCLING_SWITCH_TOOL_TIP_EN", resourceCulture);
            }
        }
        
        internal static string CYCLING_SWITCH_TOOL_TIP_SK {
            get {
                return ResourceManager.GetString("CYCLING_SWITCH_TOOL_TIP_SK", resourceCulture);
            }
        }
        
        internal static string DATE_RANGE_TOOL_TIP_EN {
            get {
                return ResourceManager.GetString("DATE_RANGE_TOOL_TIP_EN", resourceCulture);
            }
        }
        
        internal static string DATE_RANGE_TOOL_TIP_SK {
            get {
                return ResourceManager.GetString("DATE_RANGE_TOOL_TIP_SK", resourceCulture);
            }
        }
        
        internal static string DISTANCE_UNIT_TOOL_TIP_EN {
            get {
                return ResourceManager.GetString("DISTANCE_UNIT_TOOL_TIP_EN", resourceCulture);
            }
        }
        
        internal static string DISTANCE_UNIT_TOOL_TIP_SK {
            get {
                return ResourceManager.GetString("DISTANCE_UNIT_TOOL_TIP_SK", resourceCulture);
            }
        }
        
        internal static string EXCLUDING_FILTER_TEXT_EN {
            get {
                return ResourceManager.GetString("EXCLUDING_FILTER_TEXT_EN", resourceCulture);
            }
        }
        
        internal static string EXCLUDING_FILTER_TEXT_SK {
            get {
                return ResourceManager.GetString("EXCLUDING_FILTER_TEXT_SK", resourceCulture);
            }
        }
        
        internal static string FILTER_SWITCH_TOOL_TIP_EN {
            get {
                return ResourceManager.GetString("FILTER_SWITCH_TOOL_TIP_EN", resourceCulture);
            }
        }
        
        internal static string FILTER_SWITCH_TOOL_TIP_SK {
            get {
                return ResourceManager.GetString("FILTER_SWITCH_TOOL_TIP_SK", resourceCulture);
            }
        }
        
        internal static string GRAPH_TYPE_DISTANCE_TOOL_TIP_EN {
            get {
                return ResourceManager.GetString("GRAPH_TYPE_DISTANCE_TOOL_TIP_EN", resourceCulture);
            }
        }
        
        internal static string GRAPH_TYPE_DISTANCE_TOOL_TIP_SK {
            get {
                return ResourceManager.GetString("GRAPH_TYPE_DISTANCE_TOOL_TIP_SK", resourceCulture);
            }
        }
        
        internal static string GRAPH_TYPE_SPEED_TOOL_TIP_EN {
            get {
                return ResourceManager.GetString("GRAPH_TYPE_SPEED_TOOL_TIP_EN", resourceCulture);
            }
        }
        
        internal static string GRAPH_TYPE_SPEED_TOOL_TIP_SK {
            get {
                return ResourceManager.GetString("GRAPH_TYPE_SPEED_TOOL_TIP_SK", resourceCulture);
            }
        }
        
        internal static string GRAPH_TYPE_TIME_TOOL_TIP_EN {
            get {
                return ResourceManager.GetString("GRAPH_TYPE_TIME_TOOL_TIP_EN", resourceCulture);
            }
        }
        
        internal static string GRAPH_TYPE_TIME_TOOL_TIP_SK {
            get {
                return ResourceManager.GetString("GRAPH_TYPE_TIME_TOOL_TIP_SK", resourceCulture);
            }
        }
        
        internal static string GS_PLUGIN_TOOL_TIP_EN {
            get {
                return ResourceManager.GetString("GS_PLUGIN_TOOL_TIP_EN", resourceCulture);
            }
        }
        
        internal static string GS_PLUGIN_TOOL_TIP_SK {
            get {
                return ResourceManager.GetString("GS_PLUGIN_TOOL_TIP_SK", resourceCulture);
            }
        }
        
        internal static string INCLUDING_FILTER_TEXT_EN {
            get {
                return ResourceManager.GetString("INCLUDING_FILTER_TEXT_EN", resourceCulture);
            }
        }
        
        internal static string INCLUDING_FILTER_TEXT_SK {
            get {
                return ResourceManager.GetString("INCLUDING_FILTER_TEXT_SK", resourceCulture);
            }
        }
        
        internal static string MTB_SWITCH_TOOL_TIP_EN {
            get {
                return ResourceManager.GetString("MTB_SWITCH_TOOL_TIP_EN", resourceCulture);
            }
        }
        
        internal static string MTB_SWITCH_TOOL_TIP_SK {
            get {
                return ResourceManager.GetString("MTB_SWITCH_TOOL_TIP_SK", resourceCulture);
            }
        }
        
        internal static string NUMBER_OF_TRAININGS_EN {
            get {
                return ResourceManager.GetString("NUMBER_OF_TRAININGS_EN", resourceCulture);
            }
        }
        
        internal static string NUMBER_OF_TRAININGS_SK {
            get {
                return ResourceManager.GetString("NUMBER_OF_TRAININGS_SK", resourceCulture);
            }
        }
        
        internal static string RUNNING_SWITCH_TOOL_TIP_EN {
            get {
                return ResourceManager.GetString("RUNNING_SWITCH_TOOL_TIP_EN", resourceCulture);
            }
        }
        
        internal static string RUNNING_SWITCH_TOOL_TIP_SK {
            get {
                return ResourceManager.GetString("RUNNING_SWITCH_TOOL_TIP_SK", resourceCulture);
            }
        }
        
        internal static string TODAY_EN {
            get {
                return ResourceManager.GetString("TODAY_EN", resourceCulture);
            }
        }
        
        internal static string TODAY_SK {
            get {
                return ResourceManager.GetString("TODAY_SK", resourceCulture);
            }
        }
        
        internal static string TOTAL_DISTANCE_EN {
            get {
                return ResourceManager.GetString("TOTAL_DISTANCE_EN", resourceCulture);
            }
        }
        
        internal static string TOTAL_DISTANCE_SK {
            get {
                return ResourceManager.GetString("TOTAL_DISTANCE_SK", resourceCulture);
            }
        }
        
        internal static string TOTAL_TIME_EN {
            get {
                return ResourceManager.GetString("TOTAL_TIME_EN", resourceCulture);
            }
        }
        
        internal static string TOTAL_TIME_SK {
            get {
                return ResourceManager.GetString("TOTAL_TIME_SK", resourceCulture);
            }
        }
    }
}
