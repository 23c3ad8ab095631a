/*
 * Holds a time window made of an absolute start DateTime and a length in whole seconds, together
 * with a user sub-window (user start and user stop) that is meant to lie inside it. Changing the
 * start or the length through SetAbsStart, SetAbsStop or SetIntervalSec resets the user sub-window
 * to the full window, so absolute bounds must be set before user bounds. Each string overload
 * first checks that the text parses with Convert.ToDateTime. It returns -1 on bad text or an
 * out-of-range value and 0 on success. Getters report values as DateTime, as a TimeSpan offset
 * from the start, as whole seconds or as text.
 */
namespace Obvavan
{
	using System;
	using System.ComponentModel;
	using System.Runtime.CompilerServices;
	using System.Runtime.ExceptionServices;
	using System.Runtime.InteropServices;
	
	
	public class Period : Component
	{
		
		/// <summary>
		/// Created by InitializeComponent and disposed through DisposeComponents. The copy
		/// constructor never sets it, which is why DisposeComponents checks for null.
		/// </summary>
		private IContainer components;
		
		private DateTime G_Start;
		
		/// <summary>
		/// Length of the window in seconds, so the stop is G_Start plus G_timer. It becomes
		/// negative when SetAbsStop is given a time before the start.
		/// </summary>
		private long G_timer;
		
		private DateTime G_UserStart;
		
		private DateTime G_UserStop;
		
		/// <summary>
		/// Copies the four values through the source's getters. If any getter throws, the
		/// half-built component disposes itself before the exception leaves the constructor.
		/// </summary>
		public Period(Period p)
		{
			bool success = false;
			try
			{
				this.G_Start = p.AbsStart();
				this.G_timer = p.IntervalSec();
				this.G_UserStart = p.UserAbsStart();
				this.G_UserStop = p.UserAbsStop();
				success = true;
			}
			finally
			{
				if (!success)
				{
					base.Dispose(true);
				}
			}
		}
		
		/// <summary>
		/// The component is added to the container before its own Container is created. On failure
		/// it is disposed even though the container already holds it.
		/// </summary>
		public Period(IContainer container)
		{
			bool success = false;
			try
			{
				container.Add(this);
				this.InitializeComponent();
				success = true;
			}
			finally
			{
				if (!success)
				{
					base.Dispose(true);
				}
			}
		}
		
		public Period()
		{
			bool success = false;
			try
			{
				this.InitializeComponent();
				success = true;
			}
			finally
			{
				if (!success)
				{
					base.Dispose(true);
				}
			}
		}
		
		private void DisposeComponents()
		{
			if (this.components != null)
			{
				this.components.Dispose();
			}
		}
		
		private void InitializeComponent()
		{
			this.components = new Container();
		}
		
		[SpecialName]
		public Period op_Assign(Period p)
		{
			this.G_Start = p.AbsStart();
			this.G_timer = p.IntervalSec();
			this.G_UserStart = p.UserAbsStart();
			this.G_UserStop = p.UserAbsStop();
			return this;
		}
		
		public void Copy(Period p)
		{
			this.G_Start = p.AbsStart();
			this.G_timer = p.IntervalSec();
			this.G_UserStart = p.UserAbsStart();
			this.G_UserStop = p.UserAbsStop();
		}
		
		/// <summary>
		/// SetAbsStart resets the user window using the old G_timer. After G_timer is zeroed, the
		/// user window is set again so it collapses to the single instant of the default start.
		/// </summary>
		private void _SetDefault()
		{
			this.SetAbsStart(Convert.ToDateTime("2000-01-01 00:00:00"));
			this.G_timer = 0L;
			this.G_UserStart = this.AbsStart();
			this.G_UserStop = this.AbsStop();
		}
		
		/// <summary>
		/// The parse runs under the current culture and its value is discarded, so each caller
		/// parses the text a second time. Any exception counts as invalid.
		/// </summary>
		private bool ValidDateTime(string text)
		{
			bool valid;
			try
			{
				Convert.ToDateTime(text);
				valid = true;
			}
			catch (Exception)
			{
				valid = false;
			}
			return valid;
		}
		
		/// <summary>
		/// Adds the span to the minimum DateTime to print it as a clock time, so spans of a day or
		/// more wrap, e.g. 25 hours shows as 1:00:00; a negative span shows with a minus sign.
		/// </summary>
		private string _OnlyTime(TimeSpan ts)
		{
			DateTime dateTime = new DateTime(0L);
			dateTime += ts.Duration();
			return (ts < TimeSpan.Zero ? "-" : "") + dateTime.ToLongTimeString();
		}
		
		private string _OnlyTime(DateTime dt)
		{
			return dt.ToLongTimeString();
		}
		
		private void _UpdateUserTime()
		{
			this.G_UserStart = this.AbsStart();
			this.G_UserStop = this.AbsStop();
		}
		
		/// <summary>
		/// Sums whole units and drops fractions of a second. For example, 1 day 2 h 3 min 4.9 s
		/// gives 86400 + 7200 + 180 + 4 = 93784. A negative span gives a negative sum.
		/// </summary>
		private long _TimeSpanToSec(TimeSpan ts)
		{
			return ts.Days * 24 * 60 * 60 + ts.Hours * 3600 + ts.Minutes * 60 + ts.Seconds;
		}
		
		public void Clear()
		{
			this._SetDefault();
		}
		
		public void ResetUserTime()
		{
			this._UpdateUserTime();
		}
		
		/// <summary>
		/// Moves the window while keeping its length, then resets the user window to the new
		/// bounds. This overload always returns 0.
		/// </summary>
		public int SetAbsStart(DateTime dt)
		{
			this.G_Start = dt;
			this._UpdateUserTime();
			return 0;
		}
		
		public int SetAbsStart(string dt)
		{
			int result;
			if (this.ValidDateTime(dt))
			{
				this.G_Start = Convert.ToDateTime(dt);
				this._UpdateUserTime();
				result = 0;
			}
			else
			{
				result = -1;
			}
			return result;
		}
		
		/// <summary>
		/// Stores the stop as a length relative to the current start, so the start must be set
		/// first. For example, start 10:00:00 and stop 11:30:00 give 5400 s. A later SetAbsStart
		/// moves the stop along with the start.
		/// </summary>
		public int SetAbsStop(DateTime dt)
		{
			this.SetIntervalSec(this._TimeSpanToSec(dt - this.AbsStart()));
			return 0;
		}
		
		public int SetAbsStop(string dt)
		{
			int result;
			if (this.ValidDateTime(dt))
			{
				this.SetAbsStop(Convert.ToDateTime(dt));
				result = 0;
			}
			else
			{
				result = -1;
			}
			return result;
		}
		
		public string AbsStartStr()
		{
			return this.G_Start.ToString();
		}
		
		public DateTime AbsStart()
		{
			return this.G_Start;
		}
		
		public void SetIntervalSec(long sec)
		{
			this.G_timer = sec;
			this._UpdateUserTime();
		}
		
		public long IntervalSec()
		{
			return this.TimerStopSec();
		}
		
		public string IntervalSecStr()
		{
			return this.SecToStrF((int)this.IntervalSec());
		}
		
		/// <summary>
		/// Offsets are measured from the absolute start, so the start offset is always zero.
		/// </summary>
		public long TimerStartSec()
		{
			return 0L;
		}
		
		public long TimerStopSec()
		{
			return this.G_timer;
		}
		
		public string AbsStopStr()
		{
			return this.G_Start.AddSeconds((double)this.G_timer).ToString();
		}
		
		public DateTime AbsStop()
		{
			return this.G_Start.AddSeconds((double)this.G_timer);
		}
		
		public string StartStr()
		{
			return "00:00:00";
		}
		
		public TimeSpan Start()
		{
			return new TimeSpan(0, 0, 0);
		}
		
		/// <summary>
		/// Applies the same wrapping and minus sign as _OnlyTime(TimeSpan) to the window length,
		/// then prints the time of day.
		/// </summary>
		public string StopStr()
		{
			DateTime dateTime = new DateTime(0L);
			TimeSpan value = this.Stop();
			dateTime += value.Duration();
			return (value < TimeSpan.Zero ? "-" : "") + this._OnlyTime(dateTime);
		}
		
		public TimeSpan Stop()
		{
			return this.G_Start.AddSeconds((double)this.G_timer) - this.G_Start;
		}
		
		/// <summary>
		/// Both bounds are inclusive. The value is not compared with the current user stop, so a
		/// user start later than the user stop is accepted.
		/// </summary>
		public int SetUserAbsStart(DateTime dt)
		{
			int result;
			if (dt < this.AbsStart() || dt > this.AbsStop())
			{
				result = -1;
			}
			else
			{
				this.G_UserStart = dt;
				result = 0;
			}
			return result;
		}
		
		public int SetUserAbsStart(string dt)
		{
			int result;
			if (this.ValidDateTime(dt))
			{
				result = this.SetUserAbsStart(Convert.ToDateTime(dt));
			}
			else
			{
				result = -1;
			}
			return result;
		}
		
		public int SetUserAbsStop(DateTime dt)
		{
			int result;
			if (dt > this.AbsStop() || dt < this.AbsStart())
			{
				result = -1;
			}
			else
			{
				this.G_UserStop = dt;
				result = 0;
			}
			return result;
		}
		
		public int SetUserAbsStop(string dt)
		{
			int result;
			if (this.ValidDateTime(dt))
			{
				result = this.SetUserAbsStop(Convert.ToDateTime(dt));
			}
			else
			{
				result = -1;
			}
			return result;
		}
		
		/// <summary>
		/// Only the time of day of dt is used, as an offset from the absolute start, and the date
		/// part is ignored. With G_timer 7200, "01:30:00" gives offset 5400 and user start =
		/// AbsStart + 1.5 h, while "03:00:00" gives 10800 &gt; 7200 and returns -1. Offsets can't
		/// exceed 23:59:59.
		/// </summary>
		public int SetUserStart(DateTime dt)
		{
			int offsetSec = dt.Hour * 3600 + dt.Minute * 60 + dt.Second;
			int result;
			if (offsetSec > this.G_timer)
			{
				result = -1;
			}
			else
			{
				this.G_UserStart = this.G_Start.AddSeconds((double)offsetSec);
				result = 0;
			}
			return result;
		}
		
		public int SetUserStart(string dt)
		{
			int result;
			if (this.ValidDateTime(dt))
			{
				result = this.SetUserStart(Convert.ToDateTime(dt));
			}
			else
			{
				result = -1;
			}
			return result;
		}
		
		/// <summary>
		/// Uses the same offset rule as SetUserStart, measured from the absolute start. The result
		/// is not compared with the user start.
		/// </summary>
		public int SetUserStop(DateTime dt)
		{
			long offsetSec = dt.Hour * 3600 + dt.Minute * 60 + dt.Second;
			int result;
			if (offsetSec > this.G_timer)
			{
				result = -1;
			}
			else
			{
				this.G_UserStop = this.G_Start.AddSeconds((double)offsetSec);
				result = 0;
			}
			return result;
		}
		
		public int SetUserStop(string dt)
		{
			int result;
			if (this.ValidDateTime(dt))
			{
				result = this.SetUserStop(Convert.ToDateTime(dt));
			}
			else
			{
				result = -1;
			}
			return result;
		}
		
		public string UserAbsStartStr()
		{
			return this.G_UserStart.ToString();
		}
		
		public DateTime UserAbsStart()
		{
			return this.G_UserStart;
		}
		
		public string UserAbsStopStr()
		{
			return this.G_UserStop.ToString();
		}
		
		public DateTime UserAbsStop()
		{
			return this.G_UserStop;
		}
		
		public string UserStartStr()
		{
			return this._OnlyTime(this.UserStart());
		}
		
		/// <summary>
		/// The offset from the absolute start, which is zero after any reset of the user window.
		/// </summary>
		public TimeSpan UserStart()
		{
			return this.G_UserStart - this.G_Start;
		}
		
		public string UserStopStr()
		{
			return this._OnlyTime(this.UserStop());
		}
		
		public TimeSpan UserStop()
		{
			return this.G_UserStop - this.G_Start;
		}
		
		public long UserTimerStartSec()
		{
			return this._TimeSpanToSec(this.UserStart());
		}
		
		public long UserTimerStopSec()
		{
			return this._TimeSpanToSec(this.UserStop());
		}
		
		/// <summary>
		/// The difference in whole seconds, which is negative when the user start lies after the
		/// user stop.
		/// </summary>
		public long UserIntervalSec()
		{
			return this.UserTimerStopSec() - this.UserTimerStartSec();
		}
		
		public string UserIntervalSecStr()
		{
			return this.SecToStrF((int)this.UserIntervalSec());
		}
		
		/// <summary>
		/// Splits a count of seconds into hours, minutes and seconds with unit labels, and hours
		/// are not wrapped at a day. For example, 3725 gives 1, 2 and 5. Callers cast their long
		/// values to int before passing them.
		/// </summary>
		public string SecToStrF(int sec)
		{
			long hours = sec / 3600;
			long minutes = (sec - hours * 3600L) / 60L;
			long seconds = sec - hours * 3600L - minutes * 60L;
			return hours.ToString() + " ч. " + minutes.ToString() + " мин. " + seconds.ToString() + " с.";
		}
		
		/// <summary>
		/// When disposing, the owned components go first, and the base disposal sits in finally so
		/// it runs even if that throws.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					this.DisposeComponents();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
	}
}
