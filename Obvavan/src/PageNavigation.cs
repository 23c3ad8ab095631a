/*
 * Holds paging state for a table view: an absolute start and total row count, a user-chosen start
 * and page size, a position, a post-filter count, and absolute and user date bounds kept as
 * strings. Some setters clamp their input: the absolute start stays at 0 or above, the user start
 * stays at or above the absolute start, and the page size is at least 1. Setting an absolute date
 * also overwrites the matching user date. Execute calls the delegate passed to the constructor.
 */
using System;
using System.Xml.Serialization;
using System.Windows.Forms.DataVisualization.Charting;
using Obvavan;

    /// <summary>
    /// Callback with no arguments and no result, run by Execute.
    /// </summary>
    public delegate void DelegateDoParam();

    public class PageNavigation
    {
        private int absRow;
        private UInt32 absRows;
        private int userRows;
        private int amtAfterFilter;
        private int userRow;
        private int numPos;
        private string absStartDate;
        private string absStopDate;
        private string userStartDate;
        private string userStopDate;

        private DelegateDoParam delegateNav;

        
        /// <summary>
        /// Only this constructor stores a delegate. The numeric fields keep their default of 0 here
        /// as well.
        /// </summary>
        public PageNavigation(DelegateDoParam doParam)
        {
            delegateNav = doParam;
        }

        public PageNavigation()
        {
            absRow = 0;
            absRows = 0;
            userRows = 0;
            amtAfterFilter = 0;
            userRow = 0;
            numPos = 0;
        }

        /// <summary>
        /// Copies every field except delegateNav, so the target keeps its own callback.
        /// </summary>
        public void Copy(PageNavigation pageNavigation)  //копируем значения из одного PageNavigation в другой
        {
            absRow = pageNavigation.absRow;
            absRows = pageNavigation.absRows;
            userRows = pageNavigation.userRows;
            amtAfterFilter = pageNavigation.amtAfterFilter;
            userRow = pageNavigation.userRow;
            numPos = pageNavigation.numPos;
            absStartDate = pageNavigation.absStartDate;
            absStopDate = pageNavigation.absStopDate;
            userStartDate = pageNavigation.userStartDate;
            userStopDate = pageNavigation.userStopDate;
        }
 
        /// <summary>
        /// Returns the value actually stored. For example, SetAbsStart(-5) stores and returns 0.
        /// </summary>
        public int SetAbsStart( int row)
        {
            if (row < 0)
                absRow = 0;
            else
                absRow = row;

            return absRow;
        }
        public int GetAbsStart()
        {
            return absRow;
        }

        public void SetAbsAmtRows(UInt32 rows)
        {
            absRows = rows;
        }
        public UInt32 GetAbsAmtRows()
        {
            return absRows;
        }

        /// <summary>
        /// Clamps against absRow as it stands at call time. For example, with absRow 100,
        /// SetUserStart(40) stores 100. A later SetAbsStart does not re-clamp userRow.
        /// </summary>
        public void SetUserStart(int row)
        {
            if (row < absRow)
                userRow = absRow;
            else
                userRow = row;
        }
        public int GetUserStart()
        {
            return userRow;
        }

        /// <summary>
        /// Zero or negative amounts become 1. For example, SetUserAmtRows(-3) stores 1.
        /// </summary>
        public void SetUserAmtRows(int amount)
        {
            if (amount < 1)
                userRows = 1;
            else
                userRows = amount;
        }
        public int GetUserAmtRows()
        {
            return userRows;
        }

        public void SetPosition(int position)
        {
            numPos = position;
        }
        public int GetPosition()
        {
            return numPos;
        }

        public void SetAmtAfterFilter(int amount)
        {
            amtAfterFilter = amount;
        }
        public int GetAmtAfterFilter()
        {
            return amtAfterFilter;
        }
        
        public void SetAbsStartDate(string dt)
        {
            absStartDate = dt;
            // Resets the user start date to the new absolute one, so any user date must be set
            // after this call to take effect.
            userStartDate = absStartDate;
        }
        public string GetAbsStartDate()
        {
            return absStartDate;
        }
        
        public void SetAbsStopDate(string dt)
        {
            absStopDate = dt;
            // Likewise resets the user stop date, which must be set after this call to take
            // effect.
            userStopDate = absStopDate;
        }
        public string GetAbsStopDate()
        {
            return absStopDate;
        }

        public void SetUserStartDate(string dt)
        {
            userStartDate = dt;
        }
        public string GetUserStartDate()
        {
            return userStartDate;
        }

        public void SetUserStopDate(string dt)
        {
            userStopDate = dt;
        }
        public string GetUserStopDate()
        {
            return userStopDate;
        }        

        public void Execute()
        {
            delegateNav();
        }
    }
