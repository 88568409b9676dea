using System.IO;
using BrateNex;
using Xunit;

namespace BrateNex.Tests
{
    public class IniFileTests
    {
        [Fact]
        public void ReadGivesEmptyForMissingAndWriteKeepsEveryOtherLine()
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            IniFile ini = new IniFile(path);
            Assert.Equal("", ini.Read("Function", "Key_Lock"));
            File.WriteAllText(path, "[Key_Lock]\nFunction=2\n\n[Key_Menu]\nFunction=3\n");
            Assert.Equal("", ini.Read("Function", "Key_Win"));
            Assert.Equal("", ini.Read("Assignment1", "Key_Menu"));
            ini.Write("Function", "4", "Key_Menu");
            ini.Write("RunApplication", "/usr/bin/app", "Key_Lock");
            ini.Write("Function", "1", "Key_Win");
            Assert.Equal(new[] { "[Key_Lock]", "Function=2", "RunApplication=/usr/bin/app", "", "[Key_Menu]", "Function=4", "[Key_Win]", "Function=1" }, File.ReadAllLines(path));
            Assert.Equal("/usr/bin/app", ini.Read("RunApplication", "Key_Lock"));
            File.Delete(path);
        }
    }
}
