/*
 * Holds an ordered list of fcReportColumn items and reports each change through the IBindingList
 * ListChanged event. Append, Insert, Remove, RemoveAt and the indexer setter change the inner list
 * and then call OnListChanged, which picks the change type from an old index and a new index.
 * BeginUpdate and EndUpdate can be nested, and between them notifications are only counted. When
 * the outermost EndUpdate runs and at least one notification was held back, a single Reset is
 * raised. Append also gives each column a unique Name by adding a number suffix.
 */
using System;

using System.ComponentModel;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Drawing.Design;

namespace SelveVik
{
    #region Filter Criteria
    [DefaultEvent("CriteriaChanged")]
    public class fcFilterCriteria : IList<fcReportColumn>, System.ComponentModel.IBindingList, System.Collections.IList
    {
        #region BindingList

        /// <summary>
        /// Depth of nested BeginUpdate calls; while above zero, notifications are held back.
        /// </summary>
        int iQuiet = 0;
        /// <summary>
        /// Count of notifications skipped while quiet; only whether it is nonzero matters, since
        /// EndUpdate raises one Reset in their place.
        /// </summary>
        int iQueued = 0;
        public event ListChangedEventHandler ListChanged = null;
        /// <summary>
        /// An index of -1 means "none". (-1, 3) gives ItemAdded at 3, (3, -1) ItemDeleted, (3, 3)
        /// ItemChanged, (3, 5) ItemMoved from 3 to 5, and (-1, -1) Reset.
        /// </summary>
        void OnListChanged(int oldItem, int newItem, fcReportColumn item)
        {
            lock (this)
            {
                // The quiet check is under the same lock that EndUpdate uses, so a change that
                // races with the last EndUpdate is either counted before that check or raised
                // directly.
                if (iQuiet > 0)
                {
                    iQueued++;
                    return;
                }
            }

            if (ListChanged != null)
            {
                ListChangedEventArgs e = null;
                if (oldItem >= 0)
                {
                    if (newItem >= 0)
                        if (oldItem == newItem)
                            e = new ListChangedEventArgs(ListChangedType.ItemChanged, newItem);
                        else
                            e = new ListChangedEventArgs(ListChangedType.ItemMoved, oldItem, newItem);
                    else
                        e = new ItemDeletedEventArgs(oldItem, item);
                }
                else if (newItem >= 0)
                    e = new ListChangedEventArgs(ListChangedType.ItemAdded, newItem);
                else
                    e = new ListChangedEventArgs(ListChangedType.Reset, -1);
                ListChanged(this, e);
            }
        }

        /// <summary>
        /// Returns the index the column was added at. The name is made unique and the item added
        /// under one lock, so two Append calls cannot pick the same name.
        /// </summary>
        public int Append(fcReportColumn value)
        {
            int i = 0;
            lock (this)
            {
                i = list.Count;
                // The column's Name is overwritten. For example, if "Total" and "Total2" are
                // already present, the new column becomes "Total3".
                value.Name = getColumnName(value.Name);
                list.Add(value);
            }
            OnListChanged(-1, i, value);
            return i;
        }

        /// <summary>
        /// Returns the name unchanged if no column has it; otherwise the numbered search begins at
        /// 2.
        /// </summary>
        private string getColumnName(string path)
        {
            foreach (fcReportColumn col in this)
                if (col.Name == path)
                    return getColumnName(path, 2);

            return path;
        }

        /// <summary>
        /// Recurses upward one step at a time until path + version is free, so the depth grows with
        /// the number of taken suffixes.
        /// </summary>
        private string getColumnName(string path, int version)
        {
            foreach (fcReportColumn col in this)
                if (col.Name == path + version)
                    return getColumnName(path, version += 1);

            return path + version;
        }

        [Obsolete]
        public void Add(fcReportColumn value) { throw new Exception("Use Append instead of Add"); }


        /// <summary>
        /// Removes from the end so the indexes still to be removed stay valid. The
        /// BeginUpdate/EndUpdate pair turns the per-item deletions into a single Reset, and an
        /// empty list raises nothing.
        /// </summary>
        public void Clear()
        {
            BeginUpdate();
            for (int i = Count-1; i >= 0; i--)
                RemoveAt(i);
            EndUpdate();
        }

                  
        /// <summary>
        /// The deleted event carries the removed object because its index no longer resolves to it
        /// once it is gone.
        /// </summary>
        public bool Remove(fcReportColumn obj)
        {
            int oldItem = IndexOf(obj);
            if (oldItem < 0) return false;
            list.RemoveAt(oldItem);
            OnListChanged(oldItem, -1, obj);
            return true;
        }

        public void RemoveAt(int index)
        {
            // An index out of range is ignored silently instead of throwing.
            if (index < 0 || index >= Count) return;
            fcReportColumn item = list[index];
            list.RemoveAt(index);
            OnListChanged(index, -1, item);
        }

        public fcReportColumn this[int index]
        {
            get { return list[index]; }
            set
            {
                list[index] = value;
                // Setting the indexer reports ItemChanged at that index, with old and new index
                // equal.
                OnListChanged(index, index, value);
            }
        }

        public void BeginUpdate()
        {
            System.Threading.Interlocked.Increment(ref iQuiet);
        }

        /// <summary>
        /// An EndUpdate with no matching BeginUpdate returns at once and leaves the counters as
        /// they are.
        /// </summary>
        public void EndUpdate()
        {
            bool fire = false;
            lock (this)
            {
                if (iQuiet == 0) return;
                iQuiet--;
                // Only the outermost EndUpdate can fire, and only if something changed in between.
                // The queue count is cleared under the lock before the Reset is raised outside it.
                fire = iQuiet == 0 && iQueued > 0;
                if (fire) iQueued = 0;
            }
            if (fire)
                OnListChanged(-1, -1, null);
        }
        #endregion

        /// <summary>
        /// Lets ListChanged handlers get the deleted column itself, which the index alone can no
        /// longer supply.
        /// </summary>
        public class ItemDeletedEventArgs : ListChangedEventArgs
        {
            public fcReportColumn Item;
            internal ItemDeletedEventArgs(int oldItem, fcReportColumn item) : base(ListChangedType.ItemDeleted, oldItem) { Item = item; }
        }





        #region IList<fcReportColumn> Members

        public int IndexOf(fcReportColumn item)
        {
            return list.IndexOf(item);
        }

        /// <summary>
        /// Unlike Append, the column's Name is stored as given and is not made unique.
        /// </summary>
        public void Insert(int index, fcReportColumn item)
        {
            list.Insert(index, item);
            OnListChanged(-1, index, item);
        }

        private IList<fcReportColumn> list = new List<fcReportColumn>();

        #endregion

        #region ICollection<fcReportColumn> Members

        public bool Contains(fcReportColumn item)
        {
            return list.Contains(item);
        }

        public void CopyTo(fcReportColumn[] array, int arrayIndex)
        {
            list.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return list.Count; }
        }

        public bool IsReadOnly
        {
            get { return list.IsReadOnly; }
        }


        #endregion

        #region IEnumerable<fcReportColumn> Members

        public IEnumerator<fcReportColumn> GetEnumerator()
        {
            return list.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return list.GetEnumerator();
        }

        #endregion

        #region IBindingList Members

        public void AddIndex(System.ComponentModel.PropertyDescriptor property)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The new column is placed at the end directly on the inner list, so its name is not made
        /// unique and OnListChanged is not called.
        /// </summary>
        public object AddNew()
        {
            fcReportColumn c = new fcReportColumn();
            
                list.Insert(list.Count, c);
            return c;
        }

        public bool AllowEdit
        {
            get { return true; }
        }

        public bool AllowNew
        {
            get { return true; }
        }

        public bool AllowRemove
        {
            get { throw new NotImplementedException(); }
        }

        public void ApplySort(System.ComponentModel.PropertyDescriptor property, System.ComponentModel.ListSortDirection direction)
        {
            throw new NotImplementedException();
        }

        public int Find(System.ComponentModel.PropertyDescriptor property, object key)
        {
            throw new NotImplementedException();
        }

        public bool IsSorted
        {
            get { throw new NotImplementedException(); }
        }

        public void RemoveIndex(System.ComponentModel.PropertyDescriptor property)
        {
            throw new NotImplementedException();
        }

        public void RemoveSort()
        {
            throw new NotImplementedException();
        }

        public System.ComponentModel.ListSortDirection SortDirection
        {
            get { throw new NotImplementedException(); }
        }

        public System.ComponentModel.PropertyDescriptor SortProperty
        {
            get { throw new NotImplementedException(); }
        }

        public bool SupportsChangeNotification
        {
            get { return true; }
        }

        public bool SupportsSearching
        {
            get { throw new NotImplementedException(); }
        }

        public bool SupportsSorting
        {
            get { throw new NotImplementedException(); }
        }

        #endregion

        #region IList Members

        public int Add(object value)
        {
            throw new NotImplementedException();
        }

        public bool Contains(object value)
        {
            throw new NotImplementedException();
        }

        public int IndexOf(object value)
        {
            throw new NotImplementedException();
        }

        public void Insert(int index, object value)
        {
            throw new NotImplementedException();
        }

        public bool IsFixedSize
        {
            get { throw new NotImplementedException(); }
        }

        public void Remove(object value)
        {
            throw new NotImplementedException();
        }

        object System.Collections.IList.this[int index]
        {
            get
            {
                return list[index];
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        #endregion

        #region ICollection Members

        public void CopyTo(System.Array array, int index)
        {
            throw new NotImplementedException();
        }

        public bool IsSynchronized
        {
            get { throw new NotImplementedException(); }
        }

        public object SyncRoot
        {
            get { throw new NotImplementedException(); }
        }


        #endregion
    }
    #endregion
}
