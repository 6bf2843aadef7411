/*
 * Loads calibration lamp definitions from semicolon-separated "Calib_*.csv" files in the settings
 * folder, lets them be edited through a checkable tree, and writes them back. SearchCalibFiles
 * builds one CalibLamp per file: the second line holds name and offset, and each later row is
 * either a group row (first column filled) or an item row attached to the most recent group.
 * GetTreeViewModels turns groups and visible items into tree nodes tagged with their model
 * objects. UpdateFromTreeViewModels copies check states back, and SaveToFile rewrites the same
 * layout to the path the lamp was loaded from.
 */
using System.Collections.Generic;
using System.IO;
using PeldaRa.Library;
using Tools = PeldaRa.Library.Tools;

namespace PeldaRa.PlugIns.Settings.OffsetSearch
{
	public class CalibLamp
	{
		public string Name = "";
		public double Offset = 0;

		/// <summary>
		/// Set only by SearchCalibFiles; a lamp created any other way keeps it empty, and
		/// SaveToFile then writes nothing.
		/// </summary>
		private string filename = "";

		public List<CalibLampGroup> Groups = new List<CalibLampGroup>();

		public static List<CalibLamp> SearchCalibFiles()
		{
			List<CalibLamp> list = new List<CalibLamp>();

			string dir = Global.SettingsPath;
			if (!Directory.Exists(dir))
				return list;

			string[] files = Directory.GetFiles(dir, "Calib_*.csv");
			if (files == null || files.Length == 0)
				return list;

			foreach (string filename in files)
			{
				CalibLamp lamp = new CalibLamp() { filename = filename };

				if (File.Exists(filename))
				{
					string ret = Tools.File.LoadTextFile(filename);
					if (!string.IsNullOrEmpty(ret))
					{
						string[] fileLines = Tools.Strings.Split(ret, "\r\n");
						// Files with fewer than five lines are skipped and never added to the
						// list.
						if (fileLines != null && fileLines.Length >= 5)
						{
							string line = fileLines[1];
							string[] items = Tools.Strings.Split(line.Replace("\r\n", ""), ";");

							lamp.Name = items[0];
							lamp.Offset = Tools.XML.StringToDouble(items[1]);

							CalibLampGroup currentGrp = null;
							// Starts at index 3 to skip the first header, the name/offset row and
							// the column header row.
							for (int i = 3; i < fileLines.Length; i++)
							{
								line = fileLines[i];
								if (!string.IsNullOrEmpty(line))
								{
									items = Tools.Strings.Split(line.Replace("\r\n", ""), ";");
									if (!string.IsNullOrEmpty(items[0]))
									{ //group
										currentGrp = new CalibLampGroup() { Name = items[0] };
										if (items[3] == "1") //enabled
											currentGrp.IsEnabled = true;

										lamp.Groups.Add(currentGrp);
									}
									else //item
									{
										// Item rows with an empty position column, or rows that
										// come before any group row, are dropped.
										if (!string.IsNullOrEmpty(items[1]) && currentGrp != null)
										{
											CalibLampItem item = new CalibLampItem();
											item.WavelengthPosition = Tools.XML.StringToDouble(items[1]);
											item.Name = items[2];
											if (items[3] == "1") //enabled
												item.IsEnabled = true;
											// Only an explicit "0" hides an item; SaveToFile
											// writes an empty column for visible items, so both
											// forms read back as visible.
											if (items[4] == "0")
												item.IsVisible = false;
											else
												item.IsVisible = true;
											// An empty column keeps the default Order of 1; a
											// non-numeric value makes int.Parse throw, ending the
											// whole search.
											if (!string.IsNullOrEmpty(items[5]))
												item.Order = int.Parse(items[5]);

											if (items[6] == "1")
												item.IsStrongSignal = true;
											if (items[7] == "1")
												item.IsStrongestSignal = true;
											
											currentGrp.Items.Add(item);
										}
									}
								}
							}

							list.Add(lamp);
						}
					}
				}
			}

			return list;
		}
		public void SaveToFile()
		{
			if (string.IsNullOrEmpty(filename))
				return;

			string fileString = "";
			fileString = "Name;Offset;;;;;\r\n";
			fileString += this.Name + ";" + this.Offset.ToString("#0.000") + ";;;;;\r\n";

			fileString += "Group;Position in nm;Source;Enabled;Visible;Order;Strong;Strongest\r\n";
			foreach (CalibLampGroup group in Groups)
			{
				if (group.IsEnabled)
					fileString += group.Name + ";;;1;;;\r\n";
				else
					fileString += group.Name + ";;;;;;\r\n";

				foreach (CalibLampItem item in group.Items)
				{
					// Positions are stored with four decimals, while the tree label shows three.
					fileString += ";" + item.WavelengthPosition.ToString("#0.0000") + ";" + item.Name + ";";
					if (item.IsEnabled)
						fileString += "1;";
					else
						fileString += ";";

					if (item.IsVisible)
						fileString += ";";
					else
						fileString += "0;";

					fileString += item.Order.ToString() + ";";

					if (item.IsStrongSignal)
						fileString += "1;";
					else
						fileString += ";";

					if (item.IsStrongestSignal)
						fileString += "1;";

					fileString += "\r\n";
				}
			}

			File.WriteAllText(filename, fileString);
		}

		public List<TreeViewModel> GetTreeViewModels()
		{
			List <TreeViewModel> list = new List <TreeViewModel>();

			foreach (CalibLampGroup group in Groups)
			{
				// Both the initial selection and the check box start from the group's enabled
				// flag.
				TreeViewModel groupModel = new TreeViewModel(group.Name) { Tag = group, IsInitiallySelected=group.IsEnabled, IsChecked=group.IsEnabled };
				list.Add(groupModel);

				foreach (CalibLampItem item in group.Items)
				{
					if (item.IsVisible)
					{
						// For example, position 404.6565 with name "X" gives the label "404.657
						// (X)".
						TreeViewModel itemModel = new TreeViewModel(item.WavelengthPosition.ToString("#0.000") + " (" + item.Name + ")")
						{ Tag = item, IsInitiallySelected = item.IsEnabled, IsChecked = item.IsEnabled };
						groupModel.Children.Add(itemModel);
					}
				}

				groupModel.Initialize();
				groupModel.VerifyCheckedState();
			}

			return list;
		}

		public void UpdateFromTreeViewModels(List<TreeViewModel> list)
		{
			// Groups are matched by index, so a list whose count differs from Groups is ignored
			// completely.
			if (list == null || list.Count != Groups.Count)
				return;

			for(int i=0;i<list.Count;i++)
			{
				TreeViewModel groupModel = list[i];
				CalibLampGroup group = Groups[i];
				// Any IsChecked value other than true disables the group.
				if (groupModel.IsChecked == true)
					group.IsEnabled = true;
				else
					group.IsEnabled = false;

				// Items hidden in the tree are left out of Children, so each child is matched to
				// its item through Tag; hidden items keep their state.
				if (groupModel.Children.Count <= group.Items.Count)
				{
					for (int j = 0; j < groupModel.Children.Count; j++)
					{
						TreeViewModel itemModel = groupModel.Children[j];
						// Tag holds the CalibLampItem that GetTreeViewModels attached to this
						// node.
						CalibLampItem item = (CalibLampItem)itemModel.Tag;
						if (itemModel.IsChecked == true)
							item.IsEnabled = true;
						else
							item.IsEnabled = false;
					}
				}
			}
		}
	}

	/// <summary>
	/// Named set of items; its enabled flag is saved as "1" in the fourth column of the group row.
	/// </summary>
	public class CalibLampGroup
	{
		public string Name = "";
		public bool IsEnabled = false;

		public List<CalibLampItem> Items = new List<CalibLampItem>();
	}

	/// <summary>
	/// One row of a calibration file; Order keeps 1 when the file leaves that column empty.
	/// </summary>
	public class CalibLampItem
	{
		public string Name = "";
		public double WavelengthPosition = 0;
		public bool IsVisible = true;
		public bool IsEnabled = false;
		public int Order = 1;

		public bool IsStrongSignal = false;
		public bool IsStrongestSignal = false;
	}
}
