/*
 * Collects each literal key passed to getStringValue in the src sources and checks that the
 * resource table has a non-empty text for it.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace QuabeLix.LiveUpdate.Tests
{
	public class LiveUpdate_RessourceTests
	{
		[Fact]
		public void EveryKeyTheLibraryAsksForHasAText()
		{
			string src = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "src");
			string[] keys = Directory.GetFiles(src, "*.cs", SearchOption.AllDirectories)
				.SelectMany(file => Regex.Matches(File.ReadAllText(file), "getStringValue\\(\"([^\"]+)\"\\)").Cast<Match>())
				.Select(m => m.Groups[1].Value).Distinct().ToArray();

			// The distinct count is pinned, so adding or dropping a key means updating the 42.
			Assert.Equal(42, keys.Length);
			Assert.DoesNotContain(keys, key => string.IsNullOrEmpty(LiveUpdate_Ressource.getStringValue(key)));
		}
	}
}
