/*
 * Holds one saved profile: benchmark results kept as strings, flags, an identity with a sort
 * order, two timestamps held inside the SQL Server datetime range, and lists of control and
 * hardware settings. The constructor creates both lists once. They have no setters, so callers
 * fill the existing lists rather than replace them. A nested comparer sorts control settings by
 * category and then by numeric id.
 */
using System;

namespace MineMex.Common.Database
{
	using System.Collections.Generic;
	using System.Data.SqlTypes;

	public class DatabaseProfile
	{
		/// <summary>
		/// Starts at the SqlDateTime minimum rather than DateTime.MinValue, so an unset date can
		/// still be stored as a SQL datetime.
		/// </summary>
		private DateTime	modifiedDate = SqlDateTime.MinValue.Value;
		private DateTime	creationDate = SqlDateTime.MinValue.Value;

		public DatabaseProfile()
		{
			ControlSettings = new List<ControlSetting>();
			HardwareSettings = new List<HardwareSetting>();
		}
	
		public string	Name { get; set; } = null;
		public string	BenchmarkVersion{ get; set; } = null;
		public string	Score{ get; set; } = null;
		public string	MaxPcoreFrequency{ get; set; } = null;
		public string	MaxEcoreFrequency{ get; set; } = null;
		public string	HighestCPUTemperature{ get; set; } = null;
		public bool		PowerSourceChange { get; set; } = false;
		public bool		PowerPlanChange { get; set; } = false;
		public Guid	Id { get; set; } = Guid.Empty;
		public int		Order { get; set; } = 0;
		public bool		PreventExport { get; set; } = false;
		public bool		OverclockingRestricted { get; set; } = false;
		public bool		EngineeringSample { get; set; } = false;
		public DateTime	ModifiedDate
		{
			get {
				return modifiedDate;
			}
			set {
				// Clamps instead of throwing. For example, DateTime.MinValue is raised to
				// SqlDateTime.MinValue, and DateTime.MaxValue is lowered to SqlDateTime.MaxValue.
				if (value < SqlDateTime.MinValue.Value) {
					value = SqlDateTime.MinValue.Value;
				}
				if (value > SqlDateTime.MaxValue.Value) {
					value = SqlDateTime.MaxValue.Value;
				}
				modifiedDate = value;
			}
		}
		public DateTime	CreationDate
		{
			get {
				return creationDate;
			}
			set {
				// CreationDate follows the same clamping rule as ModifiedDate.
				if (value < SqlDateTime.MinValue.Value) {
					value = SqlDateTime.MinValue.Value;
				}
				if (value > SqlDateTime.MaxValue.Value) {
					value = SqlDateTime.MaxValue.Value;
				}
				creationDate = value;
			}
		}
		public bool		IsUserVisible { get; set; } = false;
		/// <summary>
		/// Owned by the profile and created in the constructor, so this property is never null.
		/// </summary>
		public List<ControlSetting>	ControlSettings { get; }
		public List<HardwareSetting>	HardwareSettings { get; }

		public class HardwareSetting
		{
			public HardwareSetting()
			{
			}

			public HardwareSetting(string name, string value, string category, string id)
			{
				this.Name = name;
				this.Value = value;
				this.Category = category;
				this.Id = id;
			}
			
			public string	Name { get; set; } = null;
			public string	Value { get; set; } = null;
			public string	Category { get; set; } = null;
			public string	Id { get; set; } = null;
		}

		public class ControlSetting
		{
			public ControlSetting()
			{
			}
			
			public uint		Id { get; set; } = 0;
			public string	Name { get; set; } = null;
			public string	Value { get; set; } = null;
			public string	DisplayValue { get; set; } = null;
			public string	Units { get; set; } = null;
			public string	Min { get; set; } = null;
			public string	Max { get; set; } = null;
			public uint		TrailLength { get; set; } = 0;
			public bool		ReadOnly { get; set; } = false;
			public bool		Enabled { get; set; } = false;
			public bool		RebootRequired { get; set; } = false;
			public string	ControlType{ get; set; } = null;
			public string	Category { get; set; } = null;
		}

		public class ControlSettingCategoryComparer : Comparer<ControlSetting> 
            {
                
                public override int Compare(ControlSetting x, ControlSetting y) 
				{
					if (x != null && y != null) 
					{
						// x.Category must be non-null. A null y.Category sorts before any string,
						// because string.CompareTo(null) returns a positive value.
						int c = x.Category.CompareTo(y.Category);
						if (c == 0) 
						{
							// Only breaks category ties, and compares ids as numbers, so 3 sorts
							// before 12.
							c = x.Id.CompareTo(y.Id);
						}

						return c;
                    }

					// Thrown when either argument is null, including when both are, and always
					// names x.
					throw new ArgumentNullException(nameof(x));
                }
            }		
    }

}
