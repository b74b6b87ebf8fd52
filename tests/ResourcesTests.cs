/*
 * Collects every translation key the app uses and checks that each one resolves to a non-empty
 * string. Keys come from {local:Translate} markup in all XAML files under the app's source folder
 * and from the string properties of AppResources. Repo.Root finds that folder by walking up to the
 * solution file.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using ElneRen.Resx;
using Xunit;

namespace ElneRen.Tests
{
    // Every text a page asks for with {local:Translate} and every AppResources property has its string.
    public class ResourcesTests
    {
        [Fact]
        public void EveryTranslatedKeyOfThePagesHasItsString()
        {
            var src = Path.Combine(Repo.Root, "003_ElneRen", "src");
            // The pattern takes both "{local:Translate key}" and "{local:Translate Text=key}" and
            // keeps only the key.
            var keys = Directory.GetFiles(src, "*.xaml", SearchOption.AllDirectories)
                .SelectMany(f => Regex.Matches(File.ReadAllText(f), @"\{local:Translate (?:Text=)?([A-Za-z0-9_]+)\}").Select(m => m.Groups[1].Value))
                .Concat(typeof(AppResources).GetProperties(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
                    .Where(p => p.PropertyType == typeof(string)).Select(p => p.Name))
                .Distinct().ToList();
            // The lower bound keeps a wrong path or pattern from turning an empty key list into a
            // pass.
            Assert.True(keys.Count > 300);
            // An absent or empty string counts as missing.
            var missing = keys.Where(k => string.IsNullOrEmpty(AppResources.ResourceManager.GetString(k, CultureInfo.InvariantCulture))).ToList();
            Assert.Empty(missing);
        }
    }

    static class Repo
    {
        public static string Root
        {
            get
            {
                // The search climbs from the test's output folder; if no parent holds the solution
                // file, dir becomes null and the next check throws.
                var dir = new DirectoryInfo(System.AppContext.BaseDirectory);
                while (!File.Exists(Path.Combine(dir.FullName, "ElneRen.sln"))) dir = dir.Parent;
                return dir.FullName;
            }
        }
    }
}
