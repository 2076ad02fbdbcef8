// Stand-in for Prism's regions: a ContentControl in the shell named as a region shows the view
// registered for that name, whichever of the two comes first.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Prism.Regions
{
    /// <summary>
    /// Places views into named regions of the shell.
    /// </summary>
    public interface IRegionManager
    {
        /// <summary>
        /// Shows a new instance of viewType in the region named regionName.
        /// </summary>
        void RegisterViewWithRegion(string regionName, Type viewType);
    }

    /// <summary>
    /// Keeps the regions that the shell marks with RegionName and the views registered for them.
    /// </summary>
    public class RegionManager : IRegionManager
    {
        private static readonly Dictionary<string, ContentControl> _regions = new Dictionary<string, ContentControl>();
        private static readonly Dictionary<string, Type> _views = new Dictionary<string, Type>();

        /// <summary>
        /// Marks a ContentControl as the region of that name.
        /// </summary>
        public static readonly DependencyProperty RegionNameProperty =
            DependencyProperty.RegisterAttached("RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(null, OnRegionNameChanged));

        /// <summary>
        /// Gets the region name of an element.
        /// </summary>
        public static string GetRegionName(DependencyObject element)
        {
            return (string)element.GetValue(RegionNameProperty);
        }

        /// <summary>
        /// Sets the region name of an element.
        /// </summary>
        public static void SetRegionName(DependencyObject element, string value)
        {
            element.SetValue(RegionNameProperty, value);
        }

        private static void OnRegionNameChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            _regions[(string)e.NewValue] = (ContentControl)element;
            ShowView((string)e.NewValue);
        }

        /// <summary>
        /// Shows a new instance of viewType in the region named regionName, now if the region
        /// exists, else as soon as the shell creates it.
        /// </summary>
        public void RegisterViewWithRegion(string regionName, Type viewType)
        {
            _views[regionName] = viewType;
            ShowView(regionName);
        }

        private static void ShowView(string regionName)
        {
            if (_regions.TryGetValue(regionName, out ContentControl region) && _views.TryGetValue(regionName, out Type viewType))
            {
                region.Content = Activator.CreateInstance(viewType);
            }
        }
    }
}
