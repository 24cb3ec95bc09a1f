/*
 * Declares a callback type that receives a string array of arguments and returns nothing.
 */
namespace AppInfo
{

	public delegate void OtherInstanceCallback(string[] args);

}
