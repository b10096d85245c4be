using System;

namespace Xamarin.Forms
{
    /// <summary>
    /// Marks a constructor parameter that XAML may fill from an attribute of the same name, as
    /// Forms' own ListView does for CachingStrategy. Forms keeps its attribute internal; the XAML
    /// compiler recognises it by its full name, so CommonListView declares it here.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    internal sealed class ParameterAttribute : Attribute
    {
        public ParameterAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
