// Code here names the app settings as `Properties.AppProperties`; they live in Core.Utility.Properties.
global using Properties = Core.Utility.Properties;
