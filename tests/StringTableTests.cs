/*
 * Scans every .cs file under 002_LinearCutter/src, located relative to this test file, for
 * StringResolver.Resolve calls with literal integer keys. One test checks that every such key
 * resolves. The other finds format call sites, counts their arguments with a bracket-aware
 * scanner, checks that the pattern's placeholders are exactly 0..n-1, and formats the pattern
 * once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Xunit;

// The string table of StringResolver against the call sites in 002_LinearCutter/src.
public class StringTableTests
{
	static string SourceDir([CallerFilePath] string testFile = "")
	{
		// CallerFilePath supplies this file's compile-time path, and two GetDirectoryName calls
		// climb from the file to the folder above tests.
		return Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(testFile)), "002_LinearCutter", "src");
	}

	static IEnumerable<string> Sources()
	{
		return Directory.GetFiles(SourceDir(), "*.cs", SearchOption.AllDirectories).Select(File.ReadAllText);
	}

	static string TryResolve(int key)
	{
		try { return StringResolver.Resolve(key); }
		catch (KeyNotFoundException) { return null; }
	}

	[Fact]
	public void EveryKeyTheCodeUsesHasAValue()
	{
		var keys = Sources().SelectMany(s => Regex.Matches(s, @"StringResolver\.Resolve\((-?\d+)\)").Cast<Match>())
			.Select(m => int.Parse(m.Groups[1].Value)).Distinct().ToList();
		// The lower bound keeps the test from passing trivially if the regex stopped matching
		// anything.
		Assert.True(keys.Count > 900);
		Assert.Empty(keys.Where(k => TryResolve(k) == null));
	}

	[Fact]
	public void EveryFormatPatternHasThePlaceholdersItsCallSitesFill()
	{
		int sites = 0;
		var wrong = new List<string>();
		foreach (string source in Sources())
		{
			// string.Format(StringResolver.Resolve(k), ...), writer.WriteLine(StringResolver.Resolve(k), ...)
			var calls = Regex.Matches(source, @"(?:[Ss]tring\.Format|WriteLine)\(\s*StringResolver\.Resolve\((-?\d+)\)\s*,").Cast<Match>()
				.Select(m => Tuple.Create(int.Parse(m.Groups[1].Value), m.Index + m.Length)).ToList();
			// x = StringResolver.Resolve(k); ... string.Format(x, ...)
			foreach (Match m in Regex.Matches(source, @"(\w+)\s*=\s*StringResolver\.Resolve\((-?\d+)\)\s*;"))
			{
				Match use = new Regex(@"[Ss]tring\.Format\(\s*" + m.Groups[1].Value + @"\s*,").Match(source, m.Index + m.Length);
				// The search starts after the assignment and takes only the first later Format on
				// that variable, and only when it lies within 300 characters.
				if (use.Success && use.Index - m.Index < 300)
				{
					calls.Add(Tuple.Create(int.Parse(m.Groups[2].Value), use.Index + use.Length));
				}
			}
			foreach (var call in calls)
			{
				sites++;
				List<string> args = Arguments(source, call.Item2);
				// A lone new object[] { ... } argument is re-scanned from inside its braces, so
				// each array element counts as one argument.
				if (args.Count == 1 && Regex.IsMatch(args[0], @"^new\s*(object)?\s*\[\s*\]"))
				{
					args = Arguments(source, source.IndexOf('{', call.Item2) + 1);
				}
				string pattern = StringResolver.Resolve(call.Item1);
				// Escaped braces are removed first, and only the index before any alignment or
				// format is kept. For example, "{0} of {1:N2}" yields 0 and 1, which matches two
				// arguments.
				var used = Regex.Matches(pattern.Replace("{{", "").Replace("}}", ""), @"\{(\d+)[^}]*\}").Cast<Match>()
					.Select(m => int.Parse(m.Groups[1].Value)).Distinct().OrderBy(i => i);
				if (!used.SequenceEqual(Enumerable.Range(0, args.Count)))
				{
					wrong.Add(call.Item1 + ": " + args.Count + " arguments, pattern " + pattern);
				}
				else
				{
					// The call throws FormatException on a malformed pattern and so fails the
					// test.
					string.Format(pattern, Enumerable.Range(0, args.Count).Select(i => (object)1.5).ToArray());
				}
			}
		}
		Assert.True(sites >= 46);
		Assert.Empty(wrong);
	}

	// The arguments from position start up to the closing bracket that ends the list, split at top-level commas.
	static List<string> Arguments(string source, int start)
	{
		var args = new List<string>();
		int depth = 0, begin = start;
		for (int i = start; i < source.Length; i++)
		{
			char c = source[i];
			if (c == '"' || c == '\'')
			{
				for (i++; source[i] != c; i++)
				{
					if (source[i] == '\\') i++;
				}
			}
			else if (c == '(' || c == '[' || c == '{') depth++;
			else if ((c == ')' || c == ']' || c == '}') && depth-- == 0 || c == ',' && depth == 0)
			{
				// The depth-- == 0 check tests the depth before decrementing it, so only a closing
				// bracket at the outermost level ends the list. For example, "a, f(b, c))" yields
				// "a" and "f(b, c)".
				args.Add(source.Substring(begin, i - begin).Trim());
				if (c != ',') break;
				begin = i + 1;
			}
		}
		return args.Where(a => a.Length > 0).ToList();
	}
}
