namespace PowerBoard;


public class Settings
{
	public bool CheckState = true;
	/// <summary>
	/// Seven labels, one per channel in panel order; an empty label hides that channel's row.
	/// </summary>
	public string[] Labels = { "Laser 1", "Laser 2", "Laser 3", "Laser 4", "IPS 1", "IPS 2", "IPS 3" };
	/// <summary>
	/// Address of the PowerBoard that the program switches.
	/// </summary>
	public string IP = "192.168.1.10";
}
