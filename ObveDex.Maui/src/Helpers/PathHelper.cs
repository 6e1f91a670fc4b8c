/*
 * Rewrites and splits slash-separated route strings.
 */
using System.Text.RegularExpressions;

namespace ObveDex.Maui.Helpers;

using System;

static class PathHelper {

    internal static string TransformAbsolutePathToRelative(string inputString) {

        // For example, "//HomeInternal/Details/Item" becomes "//Details/Item"; a string with
        // neither prefix is returned unchanged.
        Match match = Regex.Match(inputString, @"//(?:HomeInternal|HomeExternal)/(.+)");

        if (match.Success) {

            string transformedString = $"//{match.Groups[1].Value}";
            return transformedString;
        }

        return inputString;
    }

    internal static string[] SplitPageString(string input) {

        var splitArr = input.Split('/');

        // Splitting "//a/b" gives "", "", "a", "b"; skipping two drops the empties left by the
        // leading slashes.
        splitArr = splitArr.Skip(2).ToArray();

        return splitArr;
    }
}
