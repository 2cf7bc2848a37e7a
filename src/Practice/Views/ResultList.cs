/*
 * Supplies the page navigator with one card per search result and opens a modal detail view when a
 * card is clicked. SetItems replaces the results and notifies the navigator; GetCount and GetItem
 * then build the cards on demand. The two flags fixed in the constructor decide whether the
 * section value and the material type are shown, both on the cards and in the detail header.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NiceViews;
using App.Controls;
using Dialogs;
using App;
using App.Navigation;
using Admissions;

using Lib;
using Question = App.Navigation.Question;
using pi = ZenteVia.Properties.Resources;

namespace Practice.Views
{
    class ResultList : DataSourceBase
    {
        const int                 CardWidth = 444;
        const int                 PaddingSize = 10;
        private int                 cardHeight;
        private bool                showType,showValue;
        List<SearchResult> results = new List<SearchResult>();

        public override int GetCount() => results.Count;
        public void SetItems(List<SearchResult> items) { results = items; NotifyChanged(); }
        public ResultList(bool withType,bool withValue)
        {
            // Only the starting height; GetItem resets each card's height from its content.
            cardHeight = 100;  
            showType = withType;showValue = withValue;
        }
        public override Control GetItem(int index)   // Final Output
        {
            // 1. The Board
            RoundedPanel card = new RoundedPanel() { Width = CardWidth, Height = cardHeight };
            card.CornerRadius = PaddingSize;
            card.FillColor = Theme.BeigeColor;
            card.BorderWidth = 0;

            SearchResult result = results[index];

            // Number
            RoundedLabel  number = ControlFactory.CreateTextBadge(string.Format(StringTable.GetString3667(),(index+1)),Theme.LightestColor, null);
            number.Left = PaddingSize;
            number.Top = PaddingSize;
            card.Controls.Add(number);

            if (result.Question.HasMarks()) 
            {
                int level = result.Question.GetMarks();
                Color levelColor = Theme.LightestColor;
                // Levels 2 and 3 get darker badge colours; any other level keeps the lightest one.
                if (level == 2)
                    levelColor = Theme.LightColor;
                if (level == 3)
                    levelColor = Theme.InputColor;
                RoundedLabel levelLabel = ControlFactory.CreateTextBadge(StringTable.GetString3842() + result.Question.GetDifficultyName(), levelColor, null);
                levelLabel.Top = PaddingSize;
                levelLabel.Left = CardWidth - levelLabel.Width - PaddingSize;
                card.Controls.Add(levelLabel);
            }
            
            // Raw Label
            string prefix = StringTable.GetString3();
            // With both flags set, the prefix is value, separator, type; with one flag set, it is
            // only that part.
            if (showValue) 
                prefix += result.Value;
            if (showType)
            {
                if (showValue) 
                    prefix += StringTable.GetString5();
                prefix += result.Type;
            }
            string labelText = result.Question.GetSubject();
            if (!string.IsNullOrEmpty(prefix)) 
                labelText = prefix + StringTable.GetString70() + labelText;
            Label  label = ControlFactory.CreateLabel(labelText, PaddingSize + number.Bottom, PaddingSize, 0, 0, null);
            card.Controls.Add(label);
            // Info
            Label  info = ControlFactory.CreateLabel(result.Question.GetSeason() + StringTable.GetString70() + result.Question.GetRemainder(), label.Top, PaddingSize, 0, 0, null);
            // Right-aligned on the same line as the subject label.
            info.Left = CardWidth - info.Width - PaddingSize;
            card.Controls.Add(info);

            // The card grows or shrinks to end 10 pixels below the info label.
            card.Height = info.Bottom + PaddingSize;

            AttachClickHandler(card, index);

            return card;
        }

        private void ShowDetails(int index)
        {
            SearchResult result = results[index];
            Question question = results[index].Question;

            ContentViewer viewer = ControlFactory.CreateWebViewOrBrowser(100, 30, false, true);
            ModalDialog dialog = ControlFactory.CreateModal(ModalSize.LARGE, ModalSize.LARGE);
            dialog.AddSizedControl(viewer.GetControl(),1,1, false, StringTable.GetString3());

            // The header reads subject, season and remainder. Type and then value are put in
            // front, giving the same order as on the card.
            string details = $"{question.GetSubject()}{StringTable.GetString70()}{question.GetSeason()}{StringTable.GetString70()}{question.GetRemainder()}";
            if(showType)
                details = $"{result.Type}{StringTable.GetString70()}{details}";
            if(showValue)
                details = $"{result.Value}{StringTable.GetString70()}{details}";
            dialog.AddLabel(details);
            viewer.SetContent(question.ToFullText(),false);
            dialog.AddCancelButton(StringTable.GetString10());
            // The dialog is modal, so this call blocks until the user closes it.
            dialog.ShowDialog();
        }
        private void AttachClickHandler(Control control, int index)
        {
            control.Cursor = Cursors.Hand;
            // Each card's own index is captured, and the handler is added to every nested child
            // too, so a click anywhere on the card opens the same details.
            control.Click += (s, e) => ShowDetails(index);
            foreach (Control child in control.Controls)
                AttachClickHandler(child, index);
        }
    }
}
