/*
 * Keeps two keyed collections of project column definitions, built-in and custom, plus a combined
 * view over both. Each one is created on first access. Reading CustomColumns creates
 * BuiltInColumns first, and reading AllColumns creates both, so the properties can be read in any
 * order. Both underlying collections match items by Key through Project.KeyCollectionComparer.
 * Each registers this helper as a property-change listener when it is created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Infragistics.Controls.Schedules.Primitives;
using System.Collections;
using Infragistics.Collections;

namespace Infragistics.Controls.Schedules
{
    internal class TableHelper : PropertyChangeNotifierExtended
    {
        #region Members
        // Always create these lists with a key comparer so that Contains works despite the column being moved. 
        private KeyedObservableCollection<ProjectColumnDefinition, string> _customColumns;
        private KeyedObservableCollection<ProjectColumnDefinition, string> _builtInColumns;
        private KeyedAggregateCollection<ProjectColumnDefinition, string> _allColumns;
        #endregion // Members

        #region Constructor
        internal TableHelper()
        {
        }
        #endregion // Constructor

        #region Internal (custom) columns
        internal IKeyedList<ProjectColumnDefinition, string> AllColumns
        {
            // Lazy initialize this colleciton after the dependant collections.
            get
            {
                if (this._allColumns == null)
                {
                    // The combined view lists the built-in collection before the custom one, so
                    // enumerating it yields built-in columns first. It is built once, from
                    // whatever the two properties return at that moment.
                    this._allColumns = new KeyedAggregateCollection<ProjectColumnDefinition, string>()
                        {
                            Collections = new KeyedObservableCollection<ProjectColumnDefinition, string>[] 
                            {
                                this.BuiltInColumns,
                                this.CustomColumns
                            }
                        };
                }

                return this._allColumns;
            }
        }
        #endregion Internal (custom) columns

        #region Built-In Columns

        #region BuiltInColumns

        // Lazy initialize this list so we can have a key comparer when creating it.
        internal KeyedObservableCollection<ProjectColumnDefinition, string> BuiltInColumns
        {
            get
            {
                if (this._builtInColumns == null)
                {
                    // No starting keys are passed here, unlike CustomColumns, which passes the
                    // keys of this collection in the same argument position.
                    this._builtInColumns = new KeyedObservableCollection<ProjectColumnDefinition, string>("Key", a => a.Key, null, Project.KeyCollectionComparer);
                    // This runs only inside the null check, so the helper is registered once and
                    // repeated reads never add it again.
                    this._builtInColumns.PropChangeListeners.Add(this, false);
                }

                return this._builtInColumns;
            }
        }
        #endregion // BuiltInColumns

        #endregion Built-In Columns

        #region CustomColumns

        public KeyedObservableCollection<ProjectColumnDefinition, string> CustomColumns
        {
            get
            {
                // Lazy initialize this list so we can have a key comparer when creating it.
                if (this._customColumns == null)
                {
                    // Select is deferred, so this is a query over BuiltInColumns rather than a
                    // copied list. It is passed as the third constructor argument of the custom
                    // collection.
                    IEnumerable<string> starters = this.BuiltInColumns.Select(a => a.Key);
                    this._customColumns = new KeyedObservableCollection<ProjectColumnDefinition, string>("Key", a => a.Key, starters, Project.KeyCollectionComparer);
                    this._customColumns.PropChangeListeners.Add(this, false);
                }

                return this._customColumns;
            }
        }
        #endregion // CustomColumns


    }
}
