// Stand-in for DotNetZip (Ionic.Zip): imported by the game but not called, so the type has no members.
namespace Ionic.Zip
{
	public class ZipFile
	{
	}
}
