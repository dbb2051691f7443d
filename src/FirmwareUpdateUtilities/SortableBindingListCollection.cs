using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace FirmwareUpdateUtilities
{
    /// <summary>
    /// Sortable Generic List That also supports OC change notification. Meant to design-time generate a
    /// BindingListCollection that is also sortable.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class SortableBindingListCollection<T> : BindingList<T> 
    {
        #region Fields

        private bool                    isSorted;
        private ListSortDirection       sortDirection;
        private PropertyDescriptor      sortProperty;
        private Dictionary<string, PropertyDescriptor> translationTable;
        #endregion

        #region Constructor

        public SortableBindingListCollection() 
        {
            translationTable = new Dictionary<string, PropertyDescriptor>();
        }

        #endregion

        #region public void AddTranslatableEntry(string translatablePropertyName, PropertyDescriptor propertyDescriptor)

        /// <summary>
        /// There is a hard connection between the internal class data and the WPF columns and the
        /// string that describes the fields. As such, when that string does not correspond to the actual
        /// class field, the string name must be translated to the actual name - a situation that required
        /// accommodation when sorting columns.
        /// 
        /// This should be called for every translation that is required, and it links the translatable
        /// property to the actual property so that, if the property is exchanged, sorting will occur with
        /// the new property value.
        /// </summary>
        /// <param name="translatablePropertyName"></param>
        /// <param name="propertyDescriptor"></param>
        public void AddTranslatableEntry(string translatablePropertyName, PropertyDescriptor propertyDescriptor)
        {
            // Dictionary.Add throws ArgumentException when the same name is added twice.
            translationTable.Add(translatablePropertyName, propertyDescriptor);
        }

        #endregion

        #region Sort(string field, ListSortDirection direction)

        /// <summary>
        /// Finds the property on the first item by case-sensitive name. An empty list or an unknown
        /// name leaves the order unchanged.
        /// </summary>
        public void Sort(string field, ListSortDirection direction)
        {
            if (this.Count > 0)
            {
                T objExample = Items[0];
                PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(objExample);
                PropertyDescriptor propertyDescriptor = properties.Find(field, false);

                if (propertyDescriptor != null)
                {
                    ApplySortCore(propertyDescriptor, direction);
                }
            }
        }

        #endregion

        #region Overrides

        protected override bool SupportsSortingCore
        {
            get { return true; }
        }

        protected override bool IsSortedCore
        {
            get { return isSorted; }
        }

        protected override ListSortDirection SortDirectionCore
        {
            get { return sortDirection; }
        }

        protected override PropertyDescriptor SortPropertyCore
        {
            get { return sortProperty; }
        }

        #region ApplySortCore

        protected override void ApplySortCore(PropertyDescriptor prop, ListSortDirection direction)
        {
            sortProperty = prop;
            sortDirection = direction;
           
            // The cast holds because the parameterless BindingList constructor keeps items in a
            // List<T>. Sorting it directly raises no ListChanged notification, so a Reset follows.
            List<T> items = (List<T>)Items;

            items.Sort((lhs, rhs) =>
            {
                if (this.sortProperty != null)
                {
                    PropertyDescriptor translation = null;
                    // Looked up again for every comparison; a translation registered under the
                    // sort property's name is used in its place.
                    PropertyDescriptor propertyDescriptor = translationTable.TryGetValue(sortProperty.Name, out translation) ? translation : sortProperty;

                    // Set inside the comparison, so with fewer than two items the comparison never
                    // runs and isSorted keeps its earlier value.
                    isSorted = true;

                    object lhsValue = lhs == null ? null : propertyDescriptor.GetValue(lhs);
                    object rhsValue = rhs == null ? null : propertyDescriptor.GetValue(rhs);

                    // Comparer.Default puts null first and throws ArgumentException when neither
                    // value implements IComparable.
                    int ret = Comparer.Default.Compare(lhsValue, rhsValue);
                    
                    if (sortDirection == ListSortDirection.Descending)
                    {
                        ret = -ret;
                    }

                    return ret;
                }
                else
                {
                    isSorted = false;
                    return 0;
                }
            });

            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        #endregion

        #region RemoveSortCore

        /// <summary>
        /// Clears the sorted flag, the sort property and direction; the current item order stays.
        /// </summary>
        protected override void RemoveSortCore()
        {
            this.isSorted = false;
            this.sortDirection = ListSortDirection.Ascending;
            this.sortProperty = null;
        }

        #endregion

        #endregion
    }
}
