/*
 * Keeps an ordered list of Transaction entries (amount, date, category, description) and exposes
 * it as an IBindingList, raising ListChanged events unless BeginUpdate/EndUpdate suppress them.
 * Constructors and AddRange overloads fill the list by copying another cashflow through a date,
 * category or description filter, by generating a recurring series, or by importing DataTable
 * rows. The time-value methods first call Sort, then compound each amount to a target date at an
 * annual rate (CashValue, PV, FV), and Rate searches by bisection for the rate that meets a target
 * future value. ComputeLongTermCashflow reads two source tables, builds loan, revenue and capital
 * cashflows, walks them month by month to write yearly DetailData rows and one SummaryData row.
 * Serialize and Deserialize write and read the tolerances and transactions in the same fixed order
 * through fcStream.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.IO;

namespace DataControls.Finance
{
	/// <summary>
	/// Represents a user cashflow of a project or company.
	/// </summary>
	[Serializable]
	public class Cashflow : IBindingList
	{
		/// <summary>
		/// Backing store; Insert and the IList setter store `value as Transaction`, so a value of
		/// another type is stored as a null entry.
		/// </summary>
		private ArrayList		list = new ArrayList();
		/// <summary>
		/// Rate accepts a trial rate once its future value is within plus or minus this amount of
		/// the target.
		/// </summary>
		private double			moneyTolerance = 0.5;
		/// <summary>
		/// Width of the rate bracket below which Rate stops halving and either widens the search or
		/// returns.
		/// </summary>
		private double			rateTolerance = 0.001;

		/// <summary>
		/// Nesting count from BeginUpdate/EndUpdate; while it is above zero OnListChanged drops
		/// events.
		/// </summary>
		volatile int			inUpdate = 0;

		public Cashflow()
		{
		}

		public Cashflow( Cashflow source )
		{
			// The copy takes the tolerances, and ArrayList.AddRange adds references to the very
			// same Transaction objects, so edits through either cashflow show in both.
			this.MoneyTolerance = source.MoneyTolerance;
			this.RateTolerance = source.RateTolerance;

			list.AddRange( source );
		}

		/// <summary>
		/// Both date bounds are inclusive; each match is a new Transaction bound to this cashflow,
		/// unlike the plain copy constructor.
		/// </summary>
		public Cashflow( Cashflow source, DateTime minDate, DateTime maxDate )
		{
			this.MoneyTolerance = source.MoneyTolerance;
			this.RateTolerance = source.rateTolerance;

			foreach( Transaction t in source )
			{
				if( t.Date >= minDate && t.Date <= maxDate )
					this.Add( new Transaction( this, t ) );
			}
		}

		/// <summary>
		/// Keeps only transactions whose category equals the filter exactly.
		/// </summary>
		public Cashflow( Cashflow source, int categoryFilter )
		{
			this.MoneyTolerance = source.MoneyTolerance;
			this.RateTolerance = source.rateTolerance;

			foreach( Transaction t in source )
			{
				if( t.Category == categoryFilter )
					this.Add( new Transaction( this, t ) );
			}
		}

		/// <summary>
		/// A null description keeps only transactions with a null Description; otherwise lookInside
		/// selects substring matching and false selects whole-string comparison.
		/// </summary>
		public Cashflow( Cashflow source, string description, bool ignoreCase, bool lookInside )
		{
			// Lower-casing the pattern once here lets the substring branch compare it against each
			// lower-cased Description.
			if( ignoreCase ) description = description.ToLower();

			this.MoneyTolerance = source.MoneyTolerance;
			this.RateTolerance = source.rateTolerance;

			foreach( Transaction t in source )
			{
				if( t.Description == null )
				{
					if( description == null ) this.Add( new Transaction( this, t ) );
				}
				else if( description != null )
				{
					if( lookInside )
					{
						if( ignoreCase )
						{
							if( t.Description.ToLower().IndexOf( description ) >= 0 )
								this.Add( new Transaction( this, t ) );
						}
						else
						{
							if( t.Description.IndexOf( description ) >= 0 )
								this.Add( new Transaction( this, t ) );
						}
					}
					else
					{
						if( string.Compare( t.Description, description, ignoreCase ) == 0 )
							this.Add( new Transaction( this, t ) );
					}
				}
			}
		}

		/// <summary>
		/// Tolerances stay at their defaults of 0.5 and 0.001 because no source cashflow supplies
		/// them.
		/// </summary>
		public Cashflow( DataTable source, DataColumn dateCol, DataColumn amountCol, DataColumn categoryCol, DataColumn descriptionCol )
		{
			this.AddRange( source, dateCol, amountCol, categoryCol, descriptionCol );
		}

		/// <summary>
		/// Reverses the signs of all the amounts in the cash flow.
		/// </summary>
		public void Negate()
		{
			// Changes each amount in place; ComputeLongTermCashflow relies on this to flip signs
			// before calling Rate.
			foreach( Transaction t in list )
			{
				t.Amount *= -1;
			}
		}

		public void Add( Transaction value )
		{
			// Appending through Insert at Count makes a single path raise the ItemAdded event.
			int index = list.Count;
			this.Insert( index, value );
		}

		public Transaction Add( double amount, DateTime date )
		{
			// The transaction is bound to this cashflow before its fields are set, and is added
			// only after amount and date are filled.
			Transaction t = new Transaction( this );
			t.Amount = amount;
			t.Date = date;
			Add( t );

			return t;
		}

		public Transaction Add( double amount, DateTime date, int category )
		{
			Transaction t = new Transaction( this );
			t.Amount = amount;
			t.Date = date;
			t.Category = category;
			Add( t );

			return t;
		}

		public Transaction Add( double amount, DateTime date, int category, string description )
		{
			Transaction t = new Transaction( this );
			t.Amount = amount;
			t.Date = date;
			t.Category = category;
			t.Description = description;
			Add( t );

			return t;
		}

		/// <summary>
		/// Adds numberOccurences entries starting at firstOccurence, with frequency read as
		/// payments per year; zero or negative counts add nothing.
		/// </summary>
		public void AddRange( double amount, int category, DateTime firstOccurence, int numberOccurences, double frequency )
		{
			// A first date on a month's last day keeps later dates on month ends; any other start
			// jumps to the first of the month, so 2020-01-15 monthly gives 2020-02-01 next, while
			// 2020-01-31 gives 2020-02-29, then 2020-03-31.
			bool atEOM = firstOccurence == EndOfMonth( firstOccurence, 0 );
			DateTime ddd = firstOccurence;
			while( numberOccurences-- > 0 )
			{
				Add( amount, ddd, category );

				if( frequency == 1 )
				{
					ddd = atEOM ? EndOfMonth( ddd, 12 ) : StartOfMonth( ddd, 12 );
					continue;
				}

				if( frequency == 2 )
				{
					ddd = atEOM ? EndOfMonth( ddd, 6 ) : StartOfMonth( ddd, 6 );
					continue;
				}

				if( frequency == 4 )
				{
					ddd = atEOM ? EndOfMonth( ddd, 3 ) : StartOfMonth( ddd, 3 );
					continue;
				}

				if( frequency == 12 )
				{
					ddd = atEOM ? EndOfMonth( ddd, 1 ) : StartOfMonth( ddd, 1 );
					continue;
				}

				if( frequency == 52 )
				{
					ddd = ddd.AddDays( 7 );
					continue;
				}

				if( frequency == 48 )
				{
					// Weekly steps, but any step landing in December moves on another week until
					// the month is no longer December.
					do
					{
						ddd = ddd.AddDays( 7 );
					}
					while( ddd.Month == 12 );
					continue;
				}

				// Generalized solution

				int daysInterval = (int)Math.Floor( 365.2425 / Math.Floor( frequency ) );
				// Example for frequency 26: daysInterval = floor(365.2425 / 26) = 14, residual =
				// 365.2425 / 14 - 26 ≈ 0.0887, so stepping every 14 days leaves part of a payment
				// per year uncounted.
				double residual = 365.2425 / daysInterval - Math.Floor( frequency );
				int year = ddd.Year;
				ddd = ddd.AddDays( daysInterval );
				// When a step crosses into a new year the uncounted part is booked on December 31
				// of the old year; for amount 100 and frequency 26 that is about 100 × 0.0887 / 14
				// ≈ 0.63.
				if( year < ddd.Year && residual > 0 ) Add( amount * residual / daysInterval, new DateTime( year, 12, 31 ), category );
			}
		}

		/// <summary>
		/// Date and amount columns are required and Convert throws on a DBNull cell in them; a null
		/// category or description column, or a null cell in it, leaves that field at its default.
		/// </summary>
		public void AddRange( DataTable source, DataColumn dateCol, DataColumn amountCol, DataColumn categoryCol, DataColumn descriptionCol )
		{
			int dateIndex = source.Columns.IndexOf( dateCol );
			int amountIndex = source.Columns.IndexOf( amountCol );
			// IndexOf returns -1 for a column not in the table, so a foreign column is treated
			// like a missing one.
			int categoryIndex = ( categoryCol == null ) ? - 1 : source.Columns.IndexOf( categoryCol );
			int descriptionIndex = ( descriptionCol == null ) ? - 1 : source.Columns.IndexOf( descriptionCol );

			foreach( DataRow row in source.Rows )
			{
				Transaction t = new Transaction( this );
				t.Amount = Convert.ToDouble( row[amountIndex] );
				t.Date = Convert.ToDateTime( row[dateIndex] );
				if( categoryIndex >= 0 && !row.IsNull( categoryIndex ) ) t.Category = Convert.ToInt32( row[categoryIndex] );
				if( descriptionIndex >= 0 && !row.IsNull( descriptionIndex ) ) t.Description = row[descriptionIndex].ToString();
				Add( t );
			}
		}

		/// <summary>
		/// Add all transactions from another collection into this cashflow.
		/// </summary>
		/// <param name="c">The source collection of transactions.</param>
		public void AddRange( ICollection c )
		{
			// Each source entry is copied and bound to this cashflow, so the source keeps its own
			// objects.
			foreach( Transaction t in c )
			{
				Add( new Transaction( this, t ) );
			}
		}

		/// <summary>
		/// Sorts the transactions in this cashflow by date.
		/// </summary>
		public void Sort()
		{
			// Order comes entirely from Transaction.GetComparer, and the comparer must agree with
			// the order RemoveRange, MinDate and MaxDate rely on.
			IComparer comparer = Transaction.GetComparer();

			int n = list.Count;
			int moves = 0;
			bool upward = true;
			// Read once, so subscribers added during the sort receive no move events from it.
			bool fireEvents = MustFireEvents;

			// Starts with a cheap upward pass that only checks neighbours; an already ordered list
			// costs one pass and raises no events.
			for( int i = 0; i < n - 1;  )
			{
				Transaction previous = list[i] as Transaction;

				if( upward )
				{
					Transaction next = list[i + 1] as Transaction;

					if( comparer.Compare( previous, next ) <= 0 )
					{
						i++;
						continue;
					}

					// switch to downward
					upward = false;

					i = 0;
					previous = list[i] as Transaction;
				}

				// inspect next position downward
				int minIndex = i;
				// Finds the smallest remaining item from i onward; the strict comparison keeps the
				// first of several equal items, but the swap can still change the order of equal
				// items.
				for( int j = i + 1; j < n; j++ )
				{
					Transaction t = list[j] as Transaction;
					if( comparer.Compare( previous, t ) > 0 )
					{
						previous = t;
						minIndex = j;
					}
				}

				// if changed, switch objects
				if( minIndex != i )
				{
					Transaction temporary = list[i] as Transaction;
					list[i] = previous;
					list[minIndex] = temporary;

					// repain the two affected controls, if appropriate
					if( moves < 10 )
					{
						// protection against too many redrawings
						// more than 10 and we'll use a Reset on the Panel
						if( fireEvents )
						{
							OnListChanged( new ListChangedEventArgs( ListChangedType.ItemMoved, i, minIndex ) );
							OnListChanged( new ListChangedEventArgs( ListChangedType.ItemMoved, minIndex, i ) );
						}
						moves++;
					}
					else
					{
						moves = n;
					}
				}

				i++;
			}

			// A Reset is raised only after more than ten swaps; fewer swaps leave the ItemMoved
			// events as the only notification.
			if( fireEvents && moves == n )
			{
				OnListChanged( new ListChangedEventArgs( ListChangedType.Reset, -1, -1 ) );
			}
		}

		/// <summary>
		/// Gets the transaction at the specified index.
		/// </summary>
		public Transaction this[int index]
        {
			// Typed access; returns null for an entry that is not a Transaction.
			get { return list[index] as Transaction; }
        }

		/// <summary>
		/// Sorts both lists, raising their change events, then walks them in step like a merge.
		/// </summary>
		public void RemoveRange( Cashflow source )
		{
			this.Sort();
			source.Sort();

			IComparer comparer = Transaction.GetComparer();

			int thisIndex = 0;
			int thisCount = this.list.Count;

			int sourceIndex = 0;
			int sourceCount = source.Count;

			while( thisIndex < thisCount && sourceIndex < sourceCount )
			{
				Transaction t1 = this[thisIndex];
				Transaction t2 = source[sourceIndex];

				// On a match only this side shrinks and sourceIndex stays put, so one source entry
				// removes every equal entry here; for example two equal entries here and one in
				// source both go.
				int r = comparer.Compare( t1, t2 );
				if( r < 0 ) thisIndex++;
				else if( r > 0 ) sourceIndex++;
				else
				{
					this.RemoveAt( thisIndex );
					thisCount--;
				}
			}
		}

		/// <summary>
		/// Raises ItemChanged at t's current position; if t is not in the list, IndexOf gives -1
		/// and the event carries -1.
		/// </summary>
		internal void TransactionChanged( Transaction t )
		{
			int n = this.IndexOf( t );
			ListChangedEventArgs e = new ListChangedEventArgs( ListChangedType.ItemChanged, n, n );
			this.OnListChanged( e );
		}

		#region IBindingList Members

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
			get { return true; }
		}

		/// <summary>
		/// Binding-driven sorting is not offered, so ApplySort, RemoveSort and the index methods do
		/// nothing and Sort() is the only way to order entries.
		/// </summary>
		public bool SupportsSorting
		{
			get { return false; }
		}

		public bool SupportsChangeNotification
		{
			get { return true; }
		}

		public bool IsSorted
		{
			get { return false; }
		}

		public void AddIndex( PropertyDescriptor property )
		{ ; }

		public void RemoveSort()
		{ ; }

		public void RemoveIndex( PropertyDescriptor property )
		{ ; }

		public void ApplySort( PropertyDescriptor property, ListSortDirection direction )
		{ ; }

		public PropertyDescriptor SortProperty
		{
			get { return null; }
		}

		/// <summary>
		/// Searching is not supported; the key is ignored and 0 is returned.
		/// </summary>
		public int Find( PropertyDescriptor property, object key )
		{
			return 0;
		}

		public bool SupportsSearching
		{
			get { return false; }
		}

		public ListSortDirection SortDirection
		{
			get { return ListSortDirection.Ascending; }
		}

		/// <summary>
		/// A new row from a bound grid starts as a zero amount dated now, with the default category
		/// and description.
		/// </summary>
		public object AddNew()
		{
			return this.Add( 0, DateTime.Now );
		}

		public event ListChangedEventHandler ListChanged;

		/// <summary>
		/// Events raised while an update is open are dropped, not queued; EndUpdate raises nothing
		/// afterwards, so a caller may need Clear or a manual Reset.
		/// </summary>
		protected virtual void OnListChanged( ListChangedEventArgs e )
		{
			// don't fire events while updating
			if( inUpdate > 0 ) return;

			// redirect event to subscribers
			if( ListChanged != null ) ListChanged( this, e );
		}

		public void BeginUpdate()
		{
			inUpdate++;
		}

		/// <summary>
		/// Each call must pair with an earlier BeginUpdate; one call too many throws after the
		/// decrement.
		/// </summary>
		public void EndUpdate()
		{
			inUpdate--;

			if( inUpdate < 0 ) throw new Exception( "Too many EndUpdate()s called on Cashflow!" );
		}

		internal bool MustFireEvents
		{
			get
			{
				// Lets Sort skip building event arguments when nothing would receive them.
				return inUpdate == 0 && ListChanged != null;
			}
		}
		#endregion

		#region ICollection Members

		public bool IsSynchronized
		{
			get { return list.IsSynchronized; }
		}

		public int Count
		{
			get { return list.Count; }
		}

		public void CopyTo(Array array, int index)
		{
			list.CopyTo( array, index );
		}

		public object SyncRoot
		{
			get { return list.SyncRoot; }
		}

		#endregion

		#region IEnumerable Members

		public IEnumerator GetEnumerator()
		{
			return list.GetEnumerator();
		}

		#endregion

		#region IList Members

		public bool IsReadOnly
		{
			get { return false; }
		}

		object IList.this[int index]
		{
			get
			{
				return list[index] as Transaction;
			}
			// Replaces the entry and reports ItemChanged at the same index.
			set
			{
				list[index] = value as Transaction;
				OnListChanged( new ListChangedEventArgs( ListChangedType.ItemChanged, index, index ) );
			}
		}

		public void RemoveAt(int index)
		{
			list.RemoveAt( index );
			// ListChangedEventArgs takes the new index first, so the removed position is given as
			// the old index and the new one as -1.
			OnListChanged(new ListChangedEventArgs( ListChangedType.ItemDeleted, -1, index ) );
		}

		public void Insert(int index, object value)
		{
			// Reports the inserted position as the new index.
			list.Insert( index, value as Transaction );
			OnListChanged(new ListChangedEventArgs( ListChangedType.ItemAdded, index, -1 ) );
		}

		public void Remove(object value)
		{
		    int n = list.IndexOf( value );
		    if( n >= 0 ) this.RemoveAt( n );
		}

		public bool Contains(object value)
		{
			return list.Contains( value );
		}

		public void Clear()
		{
			list.Clear();
			// A Reset tells bound controls to reload everything, since no single index describes a
			// clear.
			OnListChanged( new ListChangedEventArgs( ListChangedType.Reset, -1, -1 ) );
		}

		public int IndexOf(object value)
		{
			return list.IndexOf( value );
		}

		int IList.Add(object value)
		{
			// Returns the position the value was appended at, as IList.Add requires.
			int index = list.Count;
			this.Insert( index, value );
			return index;
		}

		public bool IsFixedSize
		{
			get { return false; }
		}

		#endregion

		/// <summary>
		/// Splits the span into whole calendar months plus leftover days, then compounds: yearFr =
		/// months / 12 + days / 365 and the result is (1 + annualRate)^yearFr - 1.
		/// </summary>
		public double PeriodRate( DateTime from, DateTime to, double annualRate )
		{
			int months = ( to.Year - from.Year ) * 12 + ( to.Month - from.Month );
			// Example: from 2020-01-15 to 2021-03-20 gives months = 14, to.AddMonths(-14) =
			// 2020-01-20, 5 leftover days, yearFr ≈ 1.1804, and at 10% about 0.119; a `to` before
			// `from` gives a negative fraction and a negative result.
			TimeSpan remainder = to.AddMonths( - months ).Subtract(from );
			double days = remainder.TotalDays;

			double yearFr = months / 12.0 + days / 365.0;
			return Math.Pow( annualRate + 1, yearFr ) - 1.0;
		}

		[System.ComponentModel.Category("TVM")]
		public double CashValue( double annualRate, DateTime date )
		{
			if( Count == 0 ) return 0.0;

			// Sorting first groups equal dates, so the multiplier is recomputed only when the date
			// changes; a transaction dated exactly `date` keeps the starting multiplier of 1.0.
			Sort();
			// Below -1 the base of the power would be negative, so NaN is returned instead.
			if( annualRate < -1.0 ) return double.NaN;

			DateTime prevDate = date;
			double discountMult = 1.0;
			double totalPV = 0;

			foreach(Transaction t in this)
			{
				if( t.Date != prevDate )
				{
					prevDate = t.Date;
					discountMult = 1.0 + PeriodRate( prevDate, date, annualRate );
				}

				totalPV += discountMult * t.Amount;
			}

			return totalPV;
		}

		[System.ComponentModel.Category("TVM")]
		public double FV(double annualRate)
		{
			if( Count == 0 ) return 0.0;
			return CashValue( annualRate, MaxDate() );
		}

		[System.ComponentModel.Category("TVM")]
		public double PV(double annualRate)
		{
			if( Count == 0 ) return 0.0;
			return CashValue( annualRate, MinDate() );
		}

		/// <remarks>
		/// We have to have FV == futureValue for some annual rate X.
		/// This function performs a search over a set of intervals
		/// where the bounds grow bigger if there's no solution within
		/// the interval. (The intervals always have one bound which
		/// is an odd power of 10.)
		/// <para>
		/// When the search converges to one interval, we assume that
		/// it is convex. No further analysis is performed. Upon convergence,
		/// the midpoint of the interval is returned.
		/// </para>
		/// </remarks>
		[System.ComponentModel.Category("TVM")]
		public double Rate(double futureValue)
		{
			// The search starts with the bracket [-1, 1]; x is its outer bound and grows tenfold
			// whenever the bracket collapses against that bound.
			double x = 1.0;
			double x1 = - x;
			double x2 = x;
			double test;

			int antiInfiniteLoop = 100;
			// The pre-decrement allows 99 trials at most.
			while((--antiInfiniteLoop > 0))
			{
				test = (x1 + x2) / 2.0;
				double resultingFV = FV( test ) - futureValue;
				// A future value above the target moves the upper bound down to the trial rate, so
				// the search assumes the future value rises with the rate.
				if( resultingFV >= MoneyTolerance )
				{
					if( x2 - x1 > RateTolerance )
					{
						// solution most likely in the lower interval
						x2 = test;
					}
					else if( Math.Abs( x1 + x ) < 0.1 )
					{
						// lower interval is too tight
						x *= 10;
						// Reached only when the collapsed bracket sits within 0.1 of the outer
						// lower bound; the upper bound stays where it was.
						x1 = - x;
					}
					else
					{
						// found a convergence interval
						return test;
					}
				}
				else if( resultingFV <= - MoneyTolerance )
				{
					if( x2 - x1 > RateTolerance )
					{
						// solution most likely in the upper interval
						x1 = test;
					}
					else if( Math.Abs( x2 - x ) < 0.1 )
					{
						// upper interval is too tight
						x *= 10;
						x2 = x;
					}
					else
					{
						// found a convergence interval
						return test;
					}
				}
				else
				{
					// A difference inside the money tolerance returns the trial rate; NaN from FV
					// ends the search and falls through to the checks below.
					if( double.IsNaN( resultingFV ) ) break;
					return test;
				}
			}

			// After running out of trials, a bracket wholly above or below zero is reported as an
			// infinite rate in that direction.
			if( x1 > 0 ) return double.PositiveInfinity;
			if( x2 < 0 ) return double.NegativeInfinity;

			return (x1 + x2) / 2.0;
		}

		[System.ComponentModel.Category("Stat")]
		[System.Diagnostics.DebuggerStepThrough()]
		public DateTime MinDate()
		{
			// An empty cashflow gives DateTime.MinValue rather than throwing.
			if( Count == 0 ) return DateTime.MinValue;
			Sort();
			// Takes the first entry after Sort, so the answer follows the comparer's order; the
			// call also reorders the list and may raise events.
			return this[0].Date;
		}


		[System.Diagnostics.DebuggerStepThrough()]
		[System.ComponentModel.Category("Stat")]
		public DateTime MaxDate()
		{
			// An empty cashflow gives DateTime.MaxValue; otherwise the last entry after Sort.
			if( Count == 0) return DateTime.MaxValue;
			Sort();
			return this[Count - 1].Date;
		}

		[System.ComponentModel.Category("Stat")]
		[System.Diagnostics.DebuggerStepThrough()]
		public double Sum( int category, DateTime minDate, DateTime maxDate )
		{
			// Totals one category over an inclusive date range without sorting or changing the
			// list.
			double total = 0;
			foreach( Transaction t in this )
			{
				if( t.Category == category && t.Date >= minDate && t.Date <= maxDate )
					total += t.Amount;
			}
			
			return total;
		}

		[System.ComponentModel.Category("Debug")]
		public override string ToString()
		{
			System.Text.StringBuilder s = new System.Text.StringBuilder();
			// A tab-separated header; each transaction's own ToString supplies its row.
			s.Append( "Date\tAmount\tCategory\tDescription\tTag\r\n" );

			foreach( Transaction t in this )
			{
				s.Append( t.ToString() );
			}

			string value = s.ToString();
			s.Length = 0;
			return value;
		}

		/// <summary>
		/// Converts a datatable represented by the cashflow, <paramref name="dt"/>, to a string.
		/// </summary>
		/// <param name="dt"></param>
		/// <returns></returns>
		public static string ToString( DataTable dt )
		{
			// Every cell is written with a per-column format ending in a tab, using the current
			// culture for separators.
			System.Text.StringBuilder text = new System.Text.StringBuilder();
			string[] formats = new string[dt.Columns.Count];
			System.Type[] types = new Type[dt.Columns.Count];

			foreach( DataColumn c in dt.Columns )
			{
				text.Append( c.ColumnName );
				text.Append( '\t' );
				// Integers get thousands separators, doubles two decimals (1234.5 becomes
				// "1,234.50"), dates year/month/day, and any other type its plain text.
				if( c.DataType == typeof( int ) )
				{
					formats[c.Ordinal] = "{0:#,##0}\t";
					types[c.Ordinal] = c.DataType;
					continue;
				}
				if( c.DataType == typeof( double ) )
				{
					formats[c.Ordinal] = "{0:#,##0.00}\t";
					types[c.Ordinal] = c.DataType;
					continue;
				}
				if( c.DataType == typeof( DateTime ) )
				{
					formats[c.Ordinal] = "{0:yyyy/MM/dd}\t";
					types[c.Ordinal] = c.DataType;
					continue;
				}
				formats[c.Ordinal] = "{0}\t";
			}

			// Drops the tab after the last column name before ending the header line.
			text.Length -= 1;
			text.Append("\r\n");

			foreach( DataRow row in dt.Rows )
			{
				for( int i = 0; i < formats.Length; i++ )
				{
					// A null cell writes only its tab, so the columns stay aligned.
					if( row.IsNull( i ) )
					{
						text.Append( '\t' );
						continue;
					}
					text.Append( string.Format( formats[i], row[i] ) );
				}
				// Drops the last tab of each row; the table ends with an extra blank line.
				text.Length -= 1;
				text.Append("\r\n");
			}

			text.Append("\r\n");
			return text.ToString();
		}

		[System.Diagnostics.DebuggerStepThrough()]
		public static DateTime EndOfMonth( DateTime start, int months )
		{
			// Steps back to day 1 first, so adding months never hits a shorter month's end; then
			// it adds months + 1 and subtracts a day, so EndOfMonth(2020-01-15, 1) goes Jan 1, Mar
			// 1, Feb 29.
			DateTime d = start.AddDays( 1 - start.Day );
			return d.AddMonths( months + 1 ).AddDays( -1 );
		}

		[System.Diagnostics.DebuggerStepThrough()]
		public static DateTime StartOfMonth( DateTime start, int months )
		{
			// First day of the month `months` after start's month; 0 gives the first of start's
			// own month.
			return start.AddDays( 1 - start.Day ).AddMonths( months );
		}
		
		/// <summary>
		/// Rates given as 1 or more are read as percentages; interestRate1 applies up to year
		/// rate1endYear, interestRate2 up to rate2endYear, and interestRate3 up to lastYear.
		/// annuityMethod, annuityTerm and npvMethod are not read here.
		/// </summary>
		public static void ComputeLongTermCashflow( DataSet data, double interestRate1, int rate1endYear, double interestRate2, int rate2endYear, double interestRate3, int lastYear, double annualDiscountRate, bool annuityMethod, int annuityTerm, int npvMethod, int monthFinYearEnd )
		{
			#region Shortcuts for columns
			// The named tables and columns must exist; a missing name gives a null column and the
			// Ordinal lookup fails.
			DataTable masterTable = data.Tables["MasterData"];
			DataTable cashflowTable = data.Tables["appCashflowData"];
			int appraisalIDIndex = cashflowTable.Columns["AppraisalID"].Ordinal;
			int yearIndex = cashflowTable.Columns["YearNo"].Ordinal;
			int capIndex = cashflowTable.Columns["CapitalIncome"].Ordinal;
			int revIndex = cashflowTable.Columns["RevenueIncome"].Ordinal;
			int loanStart = masterTable.Columns["OpeningLoan"].Ordinal;
			int mgmntStart = masterTable.Columns["DateIntoMgmt"].Ordinal;
			int resCap = masterTable.Columns["ResidualCapValue"].Ordinal;
			int rentUnits = masterTable.Columns["rentUnits"].Ordinal;
			int interRented = masterTable.Columns["interRentedUnits"].Ordinal;
			int kwInterRentedUnits = masterTable.Columns["kWInterRentedUnits"].Ordinal;
			int outrightSale = masterTable.Columns["outrightSaleUnits"].Ordinal;
			int nbHomebuyUnits = masterTable.Columns["nBHomebuyUnits"].Ordinal;
			int kWNBHomebuyUnits = masterTable.Columns["kWNBHomebuyUnits"].Ordinal;
			int comRentedUnits = masterTable.Columns["comRentedUnits"].Ordinal;
			int comSalesUnits = masterTable.Columns["comSalesUnits"].Ordinal;
			int otherUnits = masterTable.Columns["otherUnits"].Ordinal;
			int totalNoOfUnits = masterTable.Columns["totalNoUnits"].Ordinal;
			int resCapValue = masterTable.Columns["residualCapValue"].Ordinal;
			int acquisition = masterTable.Columns["acquisition"].Ordinal;
			int works = masterTable.Columns["works"].Ordinal;
			int devInterest = masterTable.Columns["devInterest"].Ordinal;
			int devFees = masterTable.Columns["devFees"].Ordinal;
			int totalCapEx = masterTable.Columns["totalCapEx"].Ordinal;
			int grant = masterTable.Columns["grant"].Ordinal;
			int otherCapReceipts = masterTable.Columns["otherCapReceipts"].Ordinal;
			int totalCapInc = masterTable.Columns["totalCapInc"].Ordinal;
			#endregion

			// Any earlier result tables are dropped first, so each run rebuilds them from scratch.
			if ( data.Tables.Contains( "SummaryData" ) ) data.Tables.Remove( data.Tables["SummaryData"] );
			DataTable summaryTable = new DataTable();

			#region Create summary table schema
			// The output row is filled by column position (output[0] to output[35]), so this Add
			// order must match those indexes exactly.
			summaryTable = data.Tables.Add("SummaryData");
			summaryTable.Columns.Add( "Rate1", typeof(double) );
			summaryTable.Columns.Add( "Rate2", typeof(double) );
			summaryTable.Columns.Add( "Rate3", typeof(double) );
			summaryTable.Columns.Add( "RateTerm1", typeof(int) );
			summaryTable.Columns.Add( "RateTerm2", typeof(int) );
			summaryTable.Columns.Add( "Term", typeof(int) );
			summaryTable.Columns.Add( "Discount", typeof(double) );
			summaryTable.Columns.Add( "NPV", typeof(double) );
			summaryTable.Columns.Add( "IRR", typeof(double) );
			
			summaryTable.Columns.Add( "RentUnits", typeof(int) );
			summaryTable.Columns.Add( "InterRentedUnits", typeof(int) );
			summaryTable.Columns.Add( "KWInterRentedUnits", typeof(int) );
			summaryTable.Columns.Add( "OutrightSaleUnits", typeof(int) );
			summaryTable.Columns.Add( "NBHomebuyUnits", typeof(int) );
			summaryTable.Columns.Add( "KWNBHomebuyUnits", typeof(int) );
			summaryTable.Columns.Add( "ComRentedUnits", typeof(int) );
			summaryTable.Columns.Add( "ComSalesUnits", typeof(int) );
			summaryTable.Columns.Add( "OtherUnits", typeof(int) );
			summaryTable.Columns.Add( "TotalNoUnits", typeof(int) );

			summaryTable.Columns.Add( "Acquisition", typeof(double) );
			summaryTable.Columns.Add( "Works", typeof(double) );
			summaryTable.Columns.Add( "DevInterest", typeof(double) );
			summaryTable.Columns.Add( "DevFees", typeof(double) );
			summaryTable.Columns.Add( "TotalCapEx", typeof(double) );
			summaryTable.Columns.Add( "Grant", typeof(double) );
			summaryTable.Columns.Add( "OtherCapReceipts", typeof(double) );
			summaryTable.Columns.Add( "TotalCapInc", typeof(double) );
			
			summaryTable.Columns.Add( "MaxAnnualDeficit", typeof(double) );
			summaryTable.Columns.Add( "MaxAnnualDeficitYear", typeof(int) );
			summaryTable.Columns.Add( "PeakLoan", typeof(double) );
			summaryTable.Columns.Add( "PeakLoanYear", typeof(int) );
			summaryTable.Columns.Add( "BreakEvenYear", typeof(int) );
			summaryTable.Columns.Add( "LoanRepaidYear", typeof(int) );
			summaryTable.Columns.Add( "ResidualCapValue", typeof(double) );
			
			summaryTable.Columns.Add( "NPV-Rev", typeof(double) );
			summaryTable.Columns.Add( "NPV-Cap", typeof(double) );
			#endregion

			if ( data.Tables.Contains( "DetailData" ) ) data.Tables.Remove( data.Tables["DetailData"] );
			DataTable detailTable = new DataTable();

			#region Create detail table schema
			// Detail rows are filled by column name, so their order here only affects display.
			detailTable = data.Tables.Add("DetailData");
			detailTable.Columns.Add( "YearNo", typeof(int) );
			detailTable.Columns.Add( "YearEnd", typeof(DateTime) );
			detailTable.Columns.Add( "OpeningLoan", typeof(double) );
			detailTable.Columns.Add( "Interest", typeof(double) );
			detailTable.Columns.Add( "CapitalIncome", typeof(double) );
			detailTable.Columns.Add( "LoanRepayments", typeof(double) );
			detailTable.Columns.Add( "ClosingLoan", typeof(double) );
			detailTable.Columns.Add( "NetIncome", typeof(double) );
			detailTable.Columns.Add( "NetRent", typeof(double) );
			detailTable.Columns.Add( "Cashflow", typeof(double) );
			detailTable.Columns.Add( "CumulativeCashflow", typeof(double) );
			#endregion
			
			// cf holds category 1 opening-loan entries, revenueCF category 2 monthly revenue, and
			// capitalCF category 3 yearly capital.
			Cashflow cf = new Cashflow();
			Cashflow capitalCF = new Cashflow();
			Cashflow revenueCF = new Cashflow();

			#region Sums of units & capital
			int totalRentUnits = 0;
			int totalInterRentedUnits = 0;
			int totalKWInterRentedUnits = 0;
			int totalOutrightSaledUnits = 0;
			int totalNBHomebuyUnits = 0;
			int totalKWNBHomebuyUnits = 0;
			int totalComRentedUnits = 0;
			int totalComSalesUnits = 0;
			int totalOtherUnits = 0;
			int totalSumOfUnits = 0;
			double totalResCap = 0;
			double totalAcquisition = 0;
			double totalWorks = 0;
			double totalDevInterest = 0;
			double totalDevFees = 0;
			double totalTotalCapEx = 0;
			double totalGrant = 0;
			double totalOtherCapReceipts = 0;
			double totalTotalCapInc = 0;
			#endregion
			
			#region Get opening loan and sum units, cap
			// set up napkin cf to use for discount calcs
			System.Collections.Hashtable appTable = new System.Collections.Hashtable();  
			foreach( DataRow row in masterTable.Rows )
			{
				// Hashtable.Add throws on a repeated AppraisalID; the later lookup casts to Guid,
				// so IDs must be stored as Guid for the boxed keys to match.
				appTable.Add( row["AppraisalID"], row );
				// The opening loan is booked as a negative amount on the first of the month after
				// the management date; the unit and capital columns below must not be null, since
				// Convert cannot turn DBNull into a number.
				if( !row.IsNull( mgmntStart ) ) cf.Add( -Convert.ToDouble(row[loanStart]), StartOfMonth( Convert.ToDateTime(row[mgmntStart] ), 1 ), 1 );
				totalRentUnits += Convert.ToInt32( row[rentUnits] );
				totalInterRentedUnits += Convert.ToInt32( row[interRented] );
				totalKWInterRentedUnits += Convert.ToInt32( row[kwInterRentedUnits] );
				totalOutrightSaledUnits += Convert.ToInt32( row[outrightSale] );
				totalNBHomebuyUnits += Convert.ToInt32( row[nbHomebuyUnits] ); 
				totalKWNBHomebuyUnits += Convert.ToInt32( row[kWNBHomebuyUnits] );
				totalComRentedUnits += Convert.ToInt32( row[comRentedUnits] );
				totalComSalesUnits += Convert.ToInt32( row[comSalesUnits] );
				totalOtherUnits += Convert.ToInt32( row[otherUnits] );
				totalSumOfUnits += Convert.ToInt32( row[totalNoOfUnits] );
				totalResCap += Convert.ToDouble( row[resCap] );
				totalAcquisition += Convert.ToDouble( row[acquisition] );
				totalWorks += Convert.ToDouble( row[works] );
				totalDevInterest += Convert.ToDouble( row[devInterest] );
				totalDevFees += Convert.ToDouble( row[devFees] );
				totalTotalCapEx += Convert.ToDouble( row[totalCapEx] );
				totalGrant += Convert.ToDouble( row[grant] );
				totalOtherCapReceipts += Convert.ToDouble( row[otherCapReceipts] );
				totalTotalCapInc += Convert.ToDouble( row[totalCapInc] );
			}
			#endregion
			
			#region Insert raw cashflow
			// actual cashflow
			foreach( DataRow row in cashflowTable.Rows )
			{
				// Rows without a year or an appraisal ID, or whose master row has no management
				// date, add nothing.
				if ( !row.IsNull( yearIndex ) && !row.IsNull( appraisalIDIndex ) )
				{
					DataRow masterRow = appTable[(Guid)row[appraisalIDIndex]] as DataRow;
					if( masterRow != null )
					{
						if( !masterRow.IsNull( mgmntStart ) )
						{
							// Year N starts (N - 1) × 12 + 1 months after the management month;
							// with management on 2020-03-10, year 1 starts 2020-04-01 and year 2
							// on 2021-04-01.
							DateTime mgmnt = StartOfMonth( (DateTime)masterRow[mgmntStart], (Convert.ToInt32( row[yearIndex] ) - 1) * 12 + 1 );
							if( !row.IsNull( capIndex) )
							{
								double capitalAmount = Convert.ToDouble( row[capIndex] );
								// Capital lands on the year's last month end (2021-03-31 for year
								// 1 above); a zero amount adds nothing.
								if( capitalAmount != 0 ) capitalCF.Add( capitalAmount, EndOfMonth( mgmnt, 11 ), 3 );
							}
							if ( !row.IsNull( revIndex ) )
							{	
								double revenueAmount = Convert.ToDouble( row[revIndex] ) / 12.0;
								if( revenueAmount != 0 )
								{
									// The annual revenue is spread as twelve equal amounts on each
									// month end of that year, 2020-04-30 through 2021-03-31 in the
									// example.
									for( int month = 0; month < 12; month++ ) revenueCF.Add( revenueAmount, EndOfMonth( mgmnt, month ), 2 );
								}
							}
						}	
					}
				}		
			}
			#endregion
			
			// Loan entries are shared with cf by reference, while capital and revenue entries are
			// copied into summary.
			Cashflow summary = new Cashflow( cf );
			summary.AddRange( capitalCF );
			summary.AddRange( revenueCF );
			
			#region Vars for loop - need to be decl before switch
			DateTime prevDate;
			DateTime startOfYear;
			DateTime rate1end;
			DateTime rate2end;
			DateTime rate3end;

			double annualInterestCharge;
			double monthlyInterestCharge;
			double interestRateMult;
			double openingAmount;
			double interest;
			double cashIn;
			double repaid;
			double cashOut;
			double closingAmount;
			double maxBalance;
			int maxBalanceYear;
			double endOfYearBalance;
			double maxAnnualDeficit;
			int maxAnnualDeficitYear;
			double tempDouble;
			int yearIndicator;
			int colNumber;
			double NZZ;
			double posIndicator = 0;
			int loanRepaidYear = 0;
			#endregion
			
			#region Process build up cf
			// Napkin cashflow
			prevDate = EndOfMonth( summary.MinDate(), 0 );
			// Actual cashflow
			startOfYear = EndOfMonth(prevDate.Month < monthFinYearEnd ? new DateTime(prevDate.Year, monthFinYearEnd, 1) : new DateTime(prevDate.Year + 1, monthFinYearEnd, 1), 0);
			// The first financial year end is the month end of monthFinYearEnd later than the
			// first month end: with a first month end of 2020-04-30 and monthFinYearEnd 3 it is
			// 2021-03-31; a match with prevDate is pushed a further year.
			if(startOfYear==prevDate) startOfYear = EndOfMonth( prevDate, 12);
			// Year k ends (k - 1) × 12 months after the first year end, so rate1endYear = 1 gives
			// the first year end itself.
			rate1end = EndOfMonth( startOfYear, (rate1endYear * 12) - 12 );
			rate2end = EndOfMonth( startOfYear, (rate2endYear * 12) - 12 );
			rate3end = EndOfMonth( startOfYear, (lastYear * 12) - 12 );
			// An empty entry one month after the last year-end makes the loop below run through
			// that year-end, so the final year is written even when no transaction follows it.
			summary.Add( 0, EndOfMonth( rate3end, 1 ) );
			
			annualInterestCharge = 0.0;
			monthlyInterestCharge = 0.0;
			interestRateMult = 0;
			openingAmount = 0.0;
			interest = 0.0;
			cashIn = 0.0;
			repaid = 0.0;
			cashOut = 0.0;
			closingAmount = 0.0;
			maxBalance = 0.0;
			maxBalanceYear = 0;
			endOfYearBalance = 0.0;
			maxAnnualDeficit = 0.0;
			maxAnnualDeficitYear = 0;
			tempDouble = 0.0;
			yearIndicator = 0;
			colNumber = 0;
			NZZ = 0;

			// A value of 5 becomes 0.05, while 0.05 is kept; a rate of exactly 1 is read as 1%.
			if( interestRate1 >= 1 ) interestRate1 /= 100;
			if( interestRate2 >= 1 ) interestRate2 /= 100;
			if( interestRate3 >= 1 ) interestRate3 /= 100;
			if( annualDiscountRate >= 1 ) annualDiscountRate /= 100;

			// Each annual rate becomes a monthly compound rate in percent: 5% gives 100 ×
			// (1.05^(1/12) - 1) ≈ 0.4074.
			interestRate1 = 100 * ( (System.Math.Pow(1 + interestRate1, (double)(1/12.0))) - 1 );
			interestRate2 = 100 * ( (System.Math.Pow(1 + interestRate2, (double)(1/12.0))) - 1 );
			interestRate3 = 100 * ( (System.Math.Pow(1 + interestRate3, (double)(1/12.0))) - 1 );
			interestRateMult = interestRate1;

			#endregion
			
			#region Insert production cashflow
			// MinDate has already sorted summary and the padding entry was appended last, so
			// transactions arrive in comparer order; each month end before a transaction's date is
			// closed before that transaction is applied.
			foreach(Transaction t in summary)
			{
				while(t.Date > prevDate)
				{
					// interest and deficit charge
					if(openingAmount < 0)
					{
						// Interest is the negative balance times the monthly percent, rounded to a
						// whole number then divided by 100, so it is in cents; -100000 at 0.4074
						// gives -407.40.
						interest = Math.Round(openingAmount * interestRateMult) / 100.0;
						openingAmount += interest;
						annualInterestCharge += interest;

						// deficit reduction : first use revenue, then capital
						tempDouble = cashIn + cashOut - repaid;
						if(tempDouble > -openingAmount)
						{
							tempDouble += openingAmount;
							posIndicator += tempDouble;
							NZZ += tempDouble;
							tempDouble = -openingAmount;
						}
						if(tempDouble > 0)
						{
							openingAmount += tempDouble;
							repaid += tempDouble;
						}
					}
					else if(openingAmount > 0)
					{
						// A positive balance is passed to the cashflow totals and booked as a
						// negative repayment, leaving the balance at zero.
						posIndicator += openingAmount;
						NZZ += openingAmount;
						repaid += - openingAmount;
						openingAmount = 0;
					}
					else
					{
						// With no debt, only cash not yet counted in this year's cashflow is
						// added, so each amount is counted once.
						tempDouble = cashIn + cashOut - repaid - posIndicator;
						posIndicator += tempDouble;
						NZZ += tempDouble;
					}

					// Peak loan is the most negative month-end balance within the first lastYear
					// years, tagged with the 1-based number of the year in progress.
					if(openingAmount<maxBalance && detailTable.Rows.Count < lastYear)
					{
						maxBalance = openingAmount;
						maxBalanceYear = detailTable.Rows.Count+1;
					}

					// end of year processing
					if(prevDate == startOfYear)
					{
						// Years past lastYear are still walked but write no row.
						if(detailTable.Rows.Count < lastYear)
						{
							DataRow row = detailTable.NewRow();
							detailTable.Rows.Add(row);
							colNumber = detailTable.Rows.Count;

							// Net result for the year is revenue plus capital plus the (negative)
							// interest charged.
							endOfYearBalance = cashIn + cashOut + annualInterestCharge;
							if(endOfYearBalance<maxAnnualDeficit)
							{
								maxAnnualDeficit = endOfYearBalance;
								maxAnnualDeficitYear = colNumber;
							}

							if(endOfYearBalance > 0)
							{
								// Break-even year is the first year with a positive net result; 0
								// means it never happened.
								if(yearIndicator == 0) 
								{
									yearIndicator = colNumber;
								}
							}

							closingAmount = openingAmount;

							// Loan-repaid year is the first year ending with a balance of exactly
							// zero.
							if(closingAmount==0)
							{
								if(loanRepaidYear==0)
								{
									loanRepaidYear = colNumber;
								}
							}

							// Loan figures are stored with the sign flipped so that debt shows
							// positive; OpeningLoan comes from monthlyInterestCharge, which holds
							// last year's closing balance plus this year's category 1 amounts.
							row["YearNo"] = colNumber;
							row["YearEnd"] = startOfYear;
							// Moved on now so the next pass compares against the following year
							// end.
							startOfYear = EndOfMonth( startOfYear, 12 );
							row["OpeningLoan"] = -monthlyInterestCharge;
							monthlyInterestCharge = closingAmount;
							row["Interest"] = -annualInterestCharge;
							annualInterestCharge = 0;
							row["CapitalIncome"] = cashOut;
							cashOut = 0;
							row["LoanRepayments"] = repaid;
							repaid = 0;
							row["ClosingLoan"] = -closingAmount;
							row["NetIncome"] = cashIn;
							cashIn = 0;
							row["NetRent"] = endOfYearBalance;
							row["Cashflow"] = posIndicator;
							posIndicator = 0;
							row["CumulativeCashflow"] = NZZ;
							// Rows go in as Unchanged, so the finished table reports no pending
							// edits.
							row.AcceptChanges();
						}
					}

					// Get next date
					prevDate = EndOfMonth( prevDate, 1 );
					// The new month's rate is chosen by which band its end date falls in, so the
					// switch takes effect from the first month after each band's last year end.
					if( prevDate > rate2end ) interestRateMult = interestRate3;
					else if( prevDate > rate1end ) interestRateMult = interestRate2;
				}
			
				// Category 1 changes the loan balance, 2 adds to revenue, 3 adds to capital;
				// anything else, such as the zero padding entry, only drives the month walk.
				switch ( t.Category )
				{
					case 1:
						monthlyInterestCharge += t.Amount;
						openingAmount += t.Amount;
						break;
					case 2:
						cashIn += t.Amount;
						break;
					case 3:
						cashOut += t.Amount;
						break;
				}
			}
			#endregion
			
			#region Culling cashflow
			// cull cf
			summary = new Cashflow( summary, summary.MinDate(), rate3end );
			// Keeps entries from the first date through the last year end, dropping the padding
			// entry; the later calls take their start date from the already trimmed summary.
			cf = new Cashflow( cf, summary.MinDate(), rate3end );
			capitalCF = new Cashflow( capitalCF, summary.MinDate(), rate3end );
			revenueCF = new Cashflow( revenueCF, summary.MinDate(), rate3end );
			#endregion

			#region Compute PVs and add row to summary table
			// Discounting is to the first day of year 1: with rate3end 2045-03-31 and lastYear 25,
			// 1 - 300 months from 2045-03-01 gives 2020-04-01.
			DateTime discountDate = StartOfMonth( rate3end, 1 - (lastYear * 12) );
			cf.CashValue( annualDiscountRate, discountDate );
			double totalPVCapital = capitalCF.CashValue( annualDiscountRate, discountDate );
			double totalPVRevenue = revenueCF.CashValue( annualDiscountRate, discountDate );
			double totalPV = summary.CashValue( annualDiscountRate, discountDate );
			DataRow output = summaryTable.NewRow();
			summaryTable.Rows.Add( output );
			// Monthly percent is turned back into an annual fraction, so 0.4074 gives about 0.05.
			output[0] = System.Math.Pow(1 + interestRate1/100, 12) - 1;
			output[1] = System.Math.Pow(1 + interestRate2/100, 12) - 1;
			output[2] = System.Math.Pow(1 + interestRate3/100, 12) - 1;
			output[3] = rate1endYear;
			output[4] = rate2endYear;
			output[5] = lastYear;
			output[6] = annualDiscountRate;
			output[7] = totalPV;
			// The signs of summary are flipped in place after totalPV is taken, and Rate(0) then
			// searches for the annual rate at which the flipped flows have a future value of zero.
			summary.Negate();
			output[8] = summary.Rate(0);
			output[9] = totalRentUnits;
			output[10] = totalInterRentedUnits;
			output[11] = totalKWInterRentedUnits;
			output[12] = totalOutrightSaledUnits;
			output[13] = totalNBHomebuyUnits;
			output[14] = totalKWNBHomebuyUnits;
			output[15] = totalComRentedUnits;
			output[16] = totalComSalesUnits;
			output[17] = totalOtherUnits;
			output[18] = totalSumOfUnits;
			output[19] = totalAcquisition;
			output[20] = totalWorks;
			output[21] = totalDevInterest;
			output[22] = totalDevFees;
			output[23] = totalTotalCapEx;
			output[24] = totalGrant;
			output[25] = totalOtherCapReceipts;
			output[26] = totalTotalCapInc;
			
			output[27] = maxAnnualDeficit;
			output[28] = maxAnnualDeficitYear;
			output[29] = maxBalance;
			output[30] = maxBalanceYear;
			output[31] = yearIndicator;
			output[32] = loanRepaidYear;
			
			output[33] = totalResCap;
			output[34] = totalPVRevenue;
			output[35] = totalPVCapital;
			output.AcceptChanges();
			
			#endregion
			
			// Working cashflows are emptied before they go out of scope; none has subscribers, so
			// no events result.
			cf.Clear();
			revenueCF.Clear();
			capitalCF.Clear();
			summary.Clear();
		}

		/// <summary>
		/// Writes both tolerances, the count, then amount, date, category and description per
		/// transaction; Deserialize reads in the same order, so any change must be made to both.
		/// </summary>
		public void Serialize( Stream dest )
		{
			fcStream strm = new fcStream( dest );
			strm.Double = moneyTolerance;
			strm.Double = rateTolerance;
			strm.Int = this.Count;

			foreach( Transaction t in this )
			{
				strm.Double = t.Amount;
				strm.DateTime = t.Date;
				strm.Int = t.Category;
				strm.String = t.Description;
			}
			strm.Flush();
		}

		/// <summary>
		/// Any failure while reading returns null rather than a partly filled cashflow.
		/// </summary>
		public static Cashflow Deserialize( Stream source )
		{
			try
			{
				fcStream strm = new fcStream( source );
				Cashflow c = new Cashflow();

				c.moneyTolerance = strm.Double;
				c.rateTolerance = strm.Double;
				int count = strm.Int;

				while( count-- > 0 )
				{
					double amount = strm.Double;
					DateTime date = strm.DateTime;
					int cat = strm.Int;
					string desc = strm.String;
					// Entries are rebuilt through Add, so each is bound to the new cashflow and in
					// stored order.
					c.Add( amount, date, cat, desc );
				}

				return c;
			}
			catch
			{
				return null;
			}
		}

		#region Properties

		public double MoneyTolerance
		{
			get{ return moneyTolerance; }
			set{ moneyTolerance = value; }
		}

		public double RateTolerance
		{
			get{ return rateTolerance; }
			set{ rateTolerance = value; }
		}

		#endregion
	}
}
