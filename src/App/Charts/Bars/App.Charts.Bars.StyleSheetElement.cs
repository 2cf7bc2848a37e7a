/*
 * Parses the text of a style sheet element into a map from selector to ElementStyle at
 * construction. The element is not rendered and contributes an empty path, and lookups go through
 * HasRule and GetRule.
 */
using System;
using System.Collections.Generic;
using App;
using Dialogs;
using App.Charts.Bars;
using SkiaSharp;
using System.Xml.Linq;
using System.Text.RegularExpressions;

namespace App.Charts.Bars
{
    /// <summary>
    /// style
    /// </summary>
    internal class StyleSheetElement : SvgElement
    {
        /// <summary>
        /// Keys are trimmed selectors, and values are styles parsed from the trimmed declaration
        /// text.
        /// </summary>
        private Dictionary<string, ElementStyle> rules;

        public StyleSheetElement(ElementRegistry registry, XElement element, SvgElement parent, int index) : base(registry, element, parent, index)
        {
            TagName = StringTable.twq();
            IsRenderable = false;

            rules = new Dictionary<string, ElementStyle>();

			string text = element.Value;
			Regex ruleRegex = new Regex(StringTable.xju());
			// Group 1 of each match is taken as the selector and group 2 as the declarations.
			foreach (Match match in ruleRegex.Matches(text))
			{
				AddRule(match.Groups[1].Value, match.Groups[2].Value);
			}
		}

		private void AddRule(string selector, string declarations)
        {
            ElementStyle style = new ElementStyle();
            style.ParseStyle(declarations.Trim());
            // A repeated trimmed selector replaces the rule stored for it earlier in the sheet.
            rules[selector.Trim()] = style;
        }

        public ElementStyle GetRule(string selector)
        {
            // The key must match exactly, untrimmed input included; a missing selector throws
            // KeyNotFoundException, so check HasRule first.
            return rules[selector];
        }

        public bool HasRule(string selector)
        {
            return rules.ContainsKey(selector);
        }

        public override SKPath CreatePath()
        {
            return new SKPath();
        }

        public override void DrawContent(SKCanvas canvas, SKPaint paint)
        {

        }
    }
}
