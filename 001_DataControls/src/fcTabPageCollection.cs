using System.Collections;
using System.Windows.Forms;

namespace DataControls
{
	/// <summary>
	/// The pages of a fcTabControl, kept in TabIndex order.
	/// </summary>
	public class fcTabPageCollection : IEnumerable
	{
		private fcTabControl owner;
		private ArrayList pages = new ArrayList();

		public fcTabPageCollection(fcTabControl owner)
		{
			this.owner = owner;
		}

		public int Count
		{
			get { return pages.Count; }
		}

		public fcTabPage this[int index]
		{
			get { return pages[index] as fcTabPage; }
		}

		public int IndexOf(fcTabPage page)
		{
			return pages.IndexOf(page);
		}

		public IEnumerator GetEnumerator()
		{
			return pages.GetEnumerator();
		}

		public int Add(Control page)
		{
			return Add((fcTabPage)page);
		}

		/// <summary>
		/// Places the page after the pages whose TabIndex is not greater than its own, and makes
		/// it a child of the tab control if it is not one yet.
		/// </summary>
		public int Add(fcTabPage page)
		{
			int index = pages.IndexOf(page);
			if (index >= 0)
				return index;
			index = 0;
			while (index < pages.Count && this[index].TabIndex <= page.TabIndex)
				index++;
			pages.Insert(index, page);
			if (page.Parent != owner)
				owner.Controls.Add(page);
			owner.ComputeLayout();
			return index;
		}

		public void Remove(fcTabPage page)
		{
			pages.Remove(page);
			owner.ComputeLayout();
		}
	}
}
