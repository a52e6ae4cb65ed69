/*
 * Holds one money entry owned by a Cashflow, and every property setter reports the change to that
 * parent through TransactionChanged, so the parent must be set at construction. ToString renders
 * the entry as one tab-separated line, and GetComparer supplies an ordering by date, then
 * category, description and amount.
 */
using System;
namespace DataControls.Finance
{
	[Serializable()]
	[System.Diagnostics.DebuggerStepThrough()]
	public class Transaction
	{
		private Cashflow parent;

		public object Tag;

		internal Transaction (Cashflow parent)
		{
			this.parent = parent;
		}


		/// <summary>
		/// Copies through the properties, so parent receives a TransactionChanged call for each of
		/// the four copied fields; Tag is a plain field and is shared by reference.
		/// </summary>
		internal Transaction (Cashflow parent, Transaction clone)
		{
			this.parent = parent;
			this.Amount = clone.Amount;
			this.Category = clone.Category;
			this.Date = clone.Date;
			this.Description = clone.Description; 
			this.Tag = clone.Tag;

		}

		double amount;

		/// <summary>
		/// Get or set the amount of money associated with this transaction, in whatever currency is appropriate
		/// </summary>
		public double Amount
		{
			get
			{
				return amount;
			}
			set
			{
				amount = value;
				this.parent.TransactionChanged (this);
			}
		}
		System.DateTime date;
		/// <summary>
		/// Get or set the date of the transaction.
		/// </summary>
		public System.DateTime Date
		{
			get
			{
				return date;
			}
			set
			{
				date = value;
				this.parent.TransactionChanged (this);
			}
		}

		int category;
		/// <summary>
		/// Category of this transaction.
		/// </summary>
		public int Category
		{
			get
			{
				return category;
			}
			set
			{
				category = value;
				this.parent.TransactionChanged (this);
			}
		}

		string description;
		public string Description
		{
			get
			{
				return description;
			}
			set
			{
				description = value;
				this.parent.TransactionChanged (this);
			}
		}
		/// <summary>
		/// Return the transaction as tabbed text.
		/// </summary>
		public override string ToString()
		{
			// Amounts get thousands separators and two decimals, so 1234.5 becomes 1,234.50 under
			// an English culture; a null Tag prints as empty.
			return String.Format ("{0:yyyy/MM/dd}\t{1:#,##0.00}\t{2}\t{3}\t{4}\r\n", this.Date, this.Amount, this.Category, this.Description, this.Tag == null ? "" : this.Tag.ToString());
		}
		public static System.Collections.IComparer GetComparer ()
		{
			return new TransactionComparer();
		}
		private class TransactionComparer : System.Collections.IComparer
		{
			#region IComparer Members

			public int Compare(object x, object y)
			{
				Transaction dx = x as Transaction;
				Transaction dy = y as Transaction;
				if (dx.Date < dy.Date) return -1;
				if (dx.Date > dy.Date) return 1;
				if (dx.Category < dy.Category) return -1;
				if (dx.Category > dy.Category) return 1;
				// A null description sorts before any non-null one; two nulls fall through to
				// String.Compare, which treats them as equal.
				if (dx.Description == null)
				{
					if (dy.Description != null) return -1;
				}
				else if (dy.Description == null) return 1;
				int i = String.Compare(dx.Description, dy.Description);
				if (i == 0)
					i = (int)Math.Round ((dx.Amount - dy.Amount) * 100);
				return i;
			}

			#endregion
		}

	}
}
