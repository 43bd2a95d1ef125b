using System;
using System.Windows;
using System.Windows.Threading;
using Infragistics.Controls.Menus;
using Infragistics.Controls.Primitives;

namespace Infragistics.Controls.Schedules
{
    /// <summary>
    /// Provides a simple mechanism for overriding individual elements in a <see cref="GanttContextMenuResourceSet"/>.
    /// </summary>
    public sealed class GanttContextMenuProvider : ResourceProviderWithOverrides<GanttContextMenuArea>
    {
        #region ResourceDictionaryProperty
        private enum ResourceDictionaryProperty
        {
            /// <summary>
            /// <see cref="ResourceDictionaryProvider.DefaultResources"/>
            /// </summary>
            DefaultResources,

            /// <summary>
            /// <see cref="ResourceDictionaryProvider.DefaultResourcesHighContrast"/>
            /// </summary>
            DefaultResourcesHighContrast,

            /// <summary>
            /// <see cref="ResourceDictionaryProvider.ResourceOverrides"/>
            /// </summary>
            ResourceOverrides,

            /// <summary>
            /// <see cref="ResourceDictionaryProvider.ResourceOverridesHighContrast"/>
            /// </summary>
            ResourceOverridesHighContrast,
        }
        #endregion	// ResourceDictionaryProperty

        #region Constants

        // no need to localize
        private const string ResourceSetUri = "Themes/ResourceSets/GanttContextMenuResourceSet.xaml";

        #endregion  // Constants

        #region Member Variables

        private ResourceDictionary _resources;

        #endregion  // Member Variables

        #region Constructors

        #region GanttContextMenuProvider [constructor]

        /// <summary>
        /// Initializes a new <see cref="GanttContextMenuProvider"/>
        /// </summary>
        public GanttContextMenuProvider()
        {
        }
        #endregion  //GanttContextMenuProvider [constructor]

        #endregion  // Constructors

        #region Base class overrides
        /// <summary>
        /// Returns a resource based on its unique id.
        /// </summary>
        protected override object GetResource(GanttContextMenuArea id)
        {
            this.VerifyResources();
            return base.GetResource(id);
        }

        /// <summary>
        /// Determines whether a resource is valid for assignment.
        /// </summary>
        protected override bool IsResourceValid(GanttContextMenuArea id, object resource)
        {
            return resource == null || resource is XamContextMenu;
        }

        /// <summary>
        /// Method called when the specified property value has changed on this object.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
        }
        #endregion  // Base class overrides

        #region Private Methods

        #region LoadResourceSet

        private static ResourceDictionary LoadResourceSet(string resourceSetName)
        {
            Uri uri = Infragistics.CoreUtilities.BuildEmbeddedResourceUri(typeof(GanttContextMenuProvider).Assembly, ResourceSetUri);
            return new ResourceDictionary() { Source = uri };
        }

        #endregion //LoadResourceSet

        #region VerifyResources

        private void VerifyResources()
        {
            if (null == _resources)
            {
                _resources = LoadResourceSet("ContextMenu");
                this.DefaultResources = _resources;
            }
        }

        #endregion //VerifyResources

        #endregion  // Private Methods
    }
}
