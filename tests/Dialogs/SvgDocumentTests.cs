/*
 * Parses small SVG documents built from the program's tag names, renders each one to a 20 by 20
 * bitmap anchored top left, and checks single pixels for the expected colour or for full
 * transparency. The last test fills a path element's command list directly instead of through its
 * d attribute.
 */
using System.Collections.Generic;
using App;
using App.Charts.Bars;
using Dialogs;
using SkiaSharp;
using Welnora.SVGraphics;
using Xunit;

namespace Tests.Dialogs
{
    public class SvgDocumentTests
    {
        // The program's tag names are its string-table keys, so the markup uses those.
        private static string Markup(string body)
        {
            // The root is 20 by 20 units, the same size as every bitmap rendered below, so pixel
            // positions can be read as document coordinates.
            return "<" + StringTable.GetGroupTagName() + " width=\"20\" height=\"20\">" + body + "</" + StringTable.GetGroupTagName() + ">";
        }

        [Fact]
        public void A_parsed_document_draws_its_shapes()
        {
            SvgDocument document = new SvgDocument(Markup("<" + StringTable.GetRectTagName() + " x=\"0\" y=\"0\" width=\"10\" height=\"20\" fill=\"red\"/>"));

            SKBitmap bitmap = document.RenderBitmap(20, 20, SVGContentAlignment.TopLeft);

            Assert.Equal(SKColors.Red, bitmap.GetPixel(5, 10));
            // At x = 15, past the rectangle's right edge at 10, nothing is painted, so alpha is 0.
            Assert.Equal(0, bitmap.GetPixel(15, 10).Alpha);
        }

        [Fact]
        public void A_circle_fills_only_its_disc_and_a_hidden_shape_is_not_drawn()
        {
            string circle = "<" + StringTable.GetCircleTagName() + " cx=\"10\" cy=\"10\" r=\"5\" fill=\"blue\"/>";
            string hidden = "<" + StringTable.GetRectTagName() + " width=\"20\" height=\"20\" fill=\"red\" display=\"" + StringTable.GetHiddenDisplayValue() + "\"/>";
            SvgDocument document = new SvgDocument(Markup(hidden + circle));

            SKBitmap bitmap = document.RenderBitmap(20, 20, SVGContentAlignment.TopLeft);

            Assert.Equal(SKColors.Blue, bitmap.GetPixel(10, 10));
            // The point (1, 1) lies about 12.7 from the circle's centre, outside its radius of 5;
            // only the hidden rectangle would cover it.
            Assert.Equal(0, bitmap.GetPixel(1, 1).Alpha);
        }

        [Fact]
        public void An_unknown_tag_is_left_out_and_the_shapes_beside_it_are_drawn()
        {
            SvgDocument document = new SvgDocument(Markup("<unknown/><" + StringTable.GetRectTagName() + " width=\"20\" height=\"20\" fill=\"red\"/>"));

            SKBitmap bitmap = document.RenderBitmap(20, 20, SVGContentAlignment.TopLeft);

            Assert.Equal(SKColors.Red, bitmap.GetPixel(10, 10));
        }

        [Fact]
        public void A_rotated_arc_stays_in_its_path_so_the_whole_shape_is_filled()
        {
            // With d left empty, the commands added below supply the outline.
            SvgDocument document = new SvgDocument(Markup("<" + StringTable.GetString293() + " d=\"\" fill=\"red\"/>"));
            // The path reader's own command letters, as the notepad hands its strokes to a path.
            ((SvgPathElement)document.GetRootElement().Children[0]).GetCommands().AddRange(new[]
            {
                Command("M", 0, 0), Command("L", 10, 0), Command("A", 5, 5, 45, 0, 1, 10, 10), Command("L", 0, 10), Command("Z")
            });

            SKBitmap bitmap = document.RenderBitmap(20, 20, SVGContentAlignment.TopLeft);

            Assert.Equal(SKColors.Red, bitmap.GetPixel(2, 2));
            // The arc from (10, 0) to (10, 10) has radius 5 and sweep flag 1, so it is a half
            // circle about (10, 5) that bulges right to x = 15; equal radii make the 45° rotation
            // irrelevant. (13, 5) is 3 from that centre, inside the bulge.
            Assert.Equal(SKColors.Red, bitmap.GetPixel(13, 5));
        }

        private static KeyValuePair<string, float[]> Command(string letter, params float[] values)
        {
            return new KeyValuePair<string, float[]>(letter, values);
        }
    }
}
