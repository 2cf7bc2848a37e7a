/*
 * Splits 100 percent among a list of answer values and plots the result as a column chart. The
 * chosen answer gets a randomly drawn share, and the rest is divided at random among the other
 * answers. The constructor fills percentages at the same positions as answers. CreateChart reads
 * both arrays in that shared order, so it relies on the constructor having filled them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using SkiaSharp;
using App.Controls;
using App;
using Dialogs;

namespace Chat
{
    internal class ChoiceChart
    {
        private const int MinShare = 30;
        private const int MaxShare = 80;

        private int shareDeviation = 20;
        private int shareMean = 50;
        private List<int> answers;
        private int answer;

        /// <summary>
        /// With more than one answer the entries sum to 100, because the last of the other answers
        /// takes whatever remains.
        /// </summary>
        public int[] percentages;

        public ChoiceChart(List<int> answers, int answer)
        {
            int size = answers.Count;
            int sum = size - 1;
            // The mean share shrinks as the answer count grows: 4 answers give a mean of 50 and a
            // deviation of 12. An empty list throws DivideByZeroException here.
            this.shareMean = 200 / size;
            this.shareDeviation = this.shareMean / 4;
            this.answers = answers;
            this.answer = answer;
            this.percentages = new int[size];

            int moreLen = GetAnswerShare();
            // IndexOf finds the first position holding a value, so duplicate values in answers
            // would write to the same slot.
            this.percentages[answers.IndexOf(answer)] = moreLen;

            int other = 100 - moreLen;

            List<int> others = new List<int>();
            for (int i = 0; i < size; i++)
            {
                if (answers[i] != answer)
                {
                    others.Add(answers[i]);
                }
            }

            // Each other answer except the last takes 20 to 70 percent of what is left, rounded.
            // For example, with 50 left, a fraction of 0.5 takes 25 and then 0.4 of the remaining
            // 25 takes 10, leaving 15 for the last. With a single answer this loop is skipped and
            // the one entry holds only the clamped share.
            for(int i = 0; i < sum; i++)
            {
                int item = others[i];
                if(i == sum-1)
                {
                     this.percentages[answers.IndexOf(item)] = other;
                }
                else
                {
                    int part = Convert.ToInt32((EnumerableExtensions.SharedRandom.NextDouble() * (0.7 - 0.2) + 0.2) * other);
                    this.percentages[answers.IndexOf(item)] = part;
                    other -= part;
                }
                
            }
 
        }

        public Control CreateChart(int width, int height)
        {
            var analysisPanel = new Panel()
            {
                Width = width,
                Height = height,
            };
            var ctrlFrame = new ChartView();
            var subject = new List<string>();
            var analysis = new List<double>();
            for (int i = 0; i < this.answers.Count; i++)
            {
                // Values are shown as letters by adding 64, so 1 becomes A and 2 becomes B.
                subject.Add(char.ConvertFromUtf32(this.answers[i] + 64));
                analysis.Add(this.percentages[i]);
            }
            ctrlFrame.ChartWidth = width;
            ctrlFrame.ChartHeight = height;
            ctrlFrame.SeriesColor = Color.Orange;
            ctrlFrame.MarkerColor = Color.White;
            ctrlFrame.GridColor = Color.White;
            ctrlFrame.AreaBackColor = Color.Transparent;
            ctrlFrame.AxisColor = Color.White;
            ctrlFrame.ChartBackColor = Color.Transparent;
            ctrlFrame.BorderlineColor = Color.Transparent;
            ctrlFrame.LegendEnabled = false;
            ctrlFrame.ShowCategorical(analysisPanel, subject, analysis, SeriesChartType.Column, StringTable.GetString3(), StringTable.GetString3(), StringTable.GetString3(), StringTable.GetString3(), true, true, false, ChartDashStyle.Solid);
            ctrlFrame.ContextMenu.Enabled = false;
            ctrlFrame.ContextMenu.Dispose();
            return analysisPanel;
        }

        private int GetAnswerShare()
        {
            // The draw is rounded and clamped, so the chosen answer's share always lies between 30
            // and 80.
            int v = Convert.ToInt32(EnumerableExtensions.NextGaussian(this.shareMean, this.shareDeviation));
            return Math.Max(MinShare, Math.Min(MaxShare, v));
        }
    }
}
