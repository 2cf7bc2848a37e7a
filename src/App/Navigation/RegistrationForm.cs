/*
 * Builds a registration window on a modal dialog whose rows read from and write straight to the
 * object returned by UserRepository.GetCurrentUser(). The constructor adds the photo section
 * (skipped in compact mode) and then the name, email, phone, country and state rows. Each row is
 * prefilled from the stored value and copies accepted edits back to the user as they happen.
 * ShowModal then adds the close and Register buttons and shows the window; Register saves the user
 * only after RegistrationDone() passes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using App;
using App.Controls;
using App.Editors;
using Admissions;
using Chat;
using Dialogs;
using NiceViews;

namespace App.Navigation
{
    internal class RegistrationForm
    {
        #region Variables Stuffs

        #region UI

        // Control container
        private Control stateControl;
        //UIs
        private ModalDialog modal;

        // Window Mode and Type
        private bool compactMode;

        #endregion

        #endregion

        #region Constructors Stuffs

        // Constructor
        public RegistrationForm(bool compact)
        {
            // The modal is created first because every Build method below adds its row to it.
            compactMode = compact;
            modal = ControlFactory.CreateModal(ModalSize.MEDIUM, ModalSize.LARGE);
            modal.SetCanGoBehind(false);
            modal.ShowTitle = false;
            // Add ID conditionally
            if (!compact)
            {
                // Compact mode skips only the photo section; all the other rows are added in both
                // modes.
                BuildPhotoSection();
            }
            // Load other

            BuildNameField();
            // The state row is built after the country row, but nothing fires before stateControl
            // is set: BuildCountryField sets its initial text before it attaches its handler.
            BuildEmailField();
            BuildPhoneField();
            BuildCountryField();
            BuildStateField();
        }

        #endregion

        #region UI and Core Stuffs

        #region Fillable

        // Name
        private void BuildNameField()
        {
            // The field layout is the same as the other text rows; only the label changes.
            var h = modal.AddTextField(StringTable.NameLabel(), 0.5f, StringTable.GetString3(), false, StringTable.GetString3(), null);

            h.GetTextBox().TextChanged += (d, e) =>
            {
                string z = h.GetTextBox().Text.Trim();
                // A name is accepted only when FailsPatternA holds and it has at least two
                // characters after trimming, so "A" is rejected. An accepted name is stored
                // title-cased.
                if (StringHelpers.FailsPatternA(z) && z.Length >= 2)
                {
                    UserRepository.GetCurrentUser().Name = StringHelpers.ToTitleCase(z);
                    h.SetShowHint(false);
                }
                else
                {
                    // An invalid edit leaves the previously stored name untouched. The hint shows
                    // only for non-empty invalid input, so clearing the box hides it.
                    h.SetShowHint(z.Length > 0);
                }
            };
            // Load
            if (UserRepository.GetCurrentUser().IsNameSet())
            {
                // Setting Text raises TextChanged, so the loaded name goes back through the same
                // check and is written back.
                h.GetTextBox().Text = UserRepository.GetCurrentUser().Name;
            }
        }

        // Email
        private void BuildEmailField()
        {
            var h = modal.AddTextField(StringTable.EmailLabel(), 0.5f, StringTable.GetString3(), false, StringTable.GetString3(), null);
            h.GetTextBox().TextChanged += (d, e) =>
            {
                string z = h.GetTextBox().Text.Trim();
                // Only text that passes IsWholeMatchTwo after trimming is stored. Anything else
                // keeps the old email and shows the hint when the box isn't empty.
                if (StringHelpers.IsWholeMatchTwo(z))
                {
                    UserRepository.GetCurrentUser().Email = z;
                    h.SetShowHint(false);
                }
                else
                {
                    h.SetShowHint(z.Length > 0);
                }
            };
            // Load
            if (UserRepository.GetCurrentUser().IsEmailSet())
            {
                h.GetTextBox().Text = UserRepository.GetCurrentUser().Email;
            }
        }

        // Phone
        private void BuildPhoneField()
        {
            var h = modal.AddTextField(StringTable.PhoneLabel(), 0.5f, StringTable.GetString3(), false, StringTable.GetString3(), null);
            h.GetTextBox().TextChanged += (d, e) =>
            {
                string z = h.GetTextBox().Text.Trim();
                // A phone number needs IsWholeMatchOne and at least two characters, so a single
                // digit is rejected.
                if (StringHelpers.IsWholeMatchOne(z) && z.Length >= 2)
                {
                    UserRepository.GetCurrentUser().Phone = z;
                    h.SetShowHint(false);
                }
                else
                {
                    h.SetShowHint(z.Length > 0);
                }
            };
            // Load
            if (UserRepository.GetCurrentUser().IsPhoneSet())
            {
                h.GetTextBox().Text = UserRepository.GetCurrentUser().Phone;
            }
        }

        #endregion

        #region Combo Pickable

        // Country
        private void BuildCountryField()
        {
            // The list comes from AppState.GetCountryNames(). A stored country that matches no
            // entry is still written into the selector's text.
            var h = modal.AddDropDown(StringTable.CountryLabel(), AppState.GetCountryNames().ToList(), 0.5f, StringTable.GetString3(), false, StringTable.GetString3(), null);
            if (UserRepository.GetCurrentUser().IsCountrySet())
            {
                // This runs before the handler below is attached, so loading a country neither
                // changes State visibility nor dereferences stateControl before it exists.
                h.Selector.Text = UserRepository.GetCurrentUser().Country;
            }

            // Each new selection overwrites Country with the trimmed selector text, then calls
            // IsUserNigerian to decide whether the state row is visible.
            h.Selector.SelectedIndexChanged += (d, e) =>
            {
                string z = h.Selector.Text.Trim();
                UserRepository.GetCurrentUser().Country = z;
                if (UserRepository.GetCurrentUser().IsUserNigerian())
                {
                    stateControl.Visible = true;
                }
                else
                {
                    stateControl.Visible = false;
                }
            };
        }

        // State
        private void BuildStateField()
        {

            // State
            var h = modal.AddDropDown(StringTable.StateLabel(), StringHelpers.SplitConfiguredList().ToList(), 0.5f, StringTable.GetString3(), false, StringTable.GetString3(), null);
            // The handler is attached before the stored state is loaded, so the load below raises
            // it and writes the same value back.
            h.Selector.SelectedIndexChanged += (d, e) =>
            {
                string z = h.Selector.Text.Trim();
                UserRepository.GetCurrentUser().State = z;
            };
            stateControl = h;
            // Load
            if (UserRepository.GetCurrentUser().IsStateSet())
            {
                h.Selector.Text = UserRepository.GetCurrentUser().State;
            }
        }

        #endregion

        #region Login Stuffs

        // Reg No
        public void BuildRegNoField()
        {
            // The constructor doesn't call this method, so the row exists only when a caller
            // invokes it.
            var h = modal.AddTextField(StringTable.RegNoLabel(), 0.5f, StringTable.GetString3(), false, StringTable.GetString3(), null);
            h.GetTextBox().TextChanged += (d, e) =>
            {
                string z = h.GetTextBox().Text.Trim();
                // A reg number needs at least four trimmed characters. For example, "AB1" leaves
                // Regno unchanged and shows the hint.
                if (z.Length >= 4)
                {
                    UserRepository.GetCurrentUser().Regno = z;
                    h.SetShowHint(false);
                }
                else
                {
                    h.SetShowHint(z.Length > 0);
                }
            };
            // Load
            if (UserRepository.GetCurrentUser().IsRegNoSet())
            {
                h.GetTextBox().Text = UserRepository.GetCurrentUser().Regno;
            }
        }

        #endregion

        #region Class  Stuffs

        // School
        public void BuildSchoolField()
        {
            // The label gets the SchoolPrefix text in front only when AppState.IsRegionA() is
            // true.
            string prefix = AppState.IsRegionA() ? StringTable.SchoolPrefix() : StringTable.GetString3();
            var h = modal.AddTextField(prefix + StringTable.SchoolLabel(), 0.5f, StringTable.GetString3(), false, StringTable.GetString3(), null);
            h.GetTextBox().TextChanged += (d, e) =>
            {
                string z = h.GetTextBox().Text.Trim();
                {
                    // School has no check: every edit is stored, including an empty or
                    // whitespace-only box, which is stored as an empty string.
                    UserRepository.GetCurrentUser().School = z;
                }
            };
            // Load
            if (UserRepository.GetCurrentUser().IsSchoolSet())
            {
                h.GetTextBox().Text = UserRepository.GetCurrentUser().School;
            }

        }

        // Subjects
        public void BuildSubjectsField()
        {
            var h = modal.AddLabel(StringTable.SubjectsLabel(), false, ContentAlignment.TopLeft, 0, 1, true, StringTable.GetString3(), null);
            h.ForeColor = Color.Black;
            h.Font = FontSet.SmallFont;
            var clb = new CheckedListBox() { Font = FontSet.MediumFont, ForeColor = Color.Black, Height = 120, MultiColumn = true };
            modal.AddControl(clb, 1f, true, StringTable.GetString3());

            // Load Courses
            var courses = ExamCatalog.GetShared().FirstSection().GetFileNames().ToArray();
            // The course names fill the list in order, so a list index is also an index into
            // courses.
            clb.Items.AddRange(courses);

            // Load Previous
            foreach (var s in UserRepository.GetCurrentUser().GetSubjects())
            {
                // Saved subjects missing from the catalog are skipped, so they end up unchecked.
                int index = EnumerableExtensions.IndexOf(courses, s);
                if (index >= 0)
                {
                    clb.SetItemChecked(index, true);
                }
            }

            // On select
            clb.ItemCheck += (sx, ex) =>
            {
                // ItemCheck fires before the item's state changes, so CheckedIndices still shows
                // the old state and the list is rebuilt by hand.
                var list = new List<string>();
                foreach (int index in clb.CheckedIndices)
                {
                    // route is for UnChecked since CheckedItems do not contain unchecked Items
                    if (index != ex.Index)
                    {
                        // The item being toggled is skipped here and added back below only if it
                        // is becoming checked. Example: with A and C checked, unchecking C leaves
                        // just [A]. Checking B instead gives [A, C, B].
                        list.Add(courses[index]);
                    }
                }
                // Add if Checked
                if (ex.NewValue.Equals(CheckState.Checked))
                {
                    list.Add(courses[ex.Index]);
                }
                // The whole combination is rewritten on every toggle, joined with the GetString68
                // separator.
                UserRepository.GetCurrentUser().SubjectCombo = string.Join(StringTable.GetString68(), list);
            };
        }
        #endregion

        #region Class ID Stuffs
        public void BuildPhotoSection()
        {
            int panelwidth = modal.ContentWidth();
            int cxm = panelwidth;
            // The picture is 200 pixels high. The two labels sit below it with a 4-pixel offset on
            // each side, which sets the container height.
            int panelheight = 200;
            var personwarning = ControlFactory.CreateClickableLabel(StringTable.ChoosePhotoText(), 0, 30, 0, 0, Color.WhiteSmoke, null);
            personwarning.ForeColor = Color.Black;
            var personButton = ControlFactory.CreateClickableLabel(StringTable.RemovePhotoText(), 0, 30, 0, 0, Theme.MenuColor, null);
            personButton.ForeColor = Color.White;
            // Photo
            var personImg = new PictureBox()
            {
                Width = panelwidth - 2,
                Height = panelheight,
                Image = UserProfile.LoadProfilePhoto(false),
                SizeMode = PictureBoxSizeMode.Zoom
            };
            int offset = 4;
            //container
            var container = new Panel()
            {
                Width = panelwidth - 2,
                Height = panelheight + personwarning.Height + 2 * offset,
            };

            personwarning.Top = panelheight + offset;
            personButton.Top = panelheight + offset;

            // The two labels are centred as one pair. Example: for width 400 and label widths 120
            // and 80, the left edge is (400 − 120 − 80 − 4) / 2 = 98 and the button starts at 98 +
            // 120 + 4 = 222.
            personwarning.Left = (cxm - personwarning.Width - personButton.Width - offset) / 2;
            personButton.Left = personwarning.Left + personwarning.Width + offset;
            // Add Controls
            container.Controls.Add(personImg);
            container.Controls.Add(personwarning);
            container.Controls.Add(personButton);

            // Add trigger
            personwarning.Click += (sx, ex) =>
            {
                // The picker is limited to ImageExtensions.FileFilter.
                var dialog = new OpenFileDialog()
                {
                    Filter = ImageExtensions.FileFilter,
                };
                // Cancelling the file dialog leaves the current photo unchanged.
                var user = dialog.ShowDialog();
                if (user == DialogResult.OK)
                {
                    UserProfile.SaveProfilePhoto(dialog.FileName);
                    if (personImg.Image != null)
                    {
                        // The old image is disposed before it is replaced, which frees its
                        // resources before the saved photo is reloaded.
                        personImg.Image.Dispose();
                    }
                    personImg.Image = UserProfile.LoadProfilePhoto(false);
                }
            };

            // Remove by button
            personButton.Click += (sx, ex) =>
            {
                // Delete File
                string filename = UserProfile.ProfilePhotoPath();
                // The file is deleted only if it exists, so clicking remove with no photo just
                // reloads whatever LoadProfilePhoto returns.
                if (File.Exists(filename))
                {
                    File.Delete(filename);
                }

                // Cleanup object
                if (personImg.Image != null)
                {
                    personImg.Image.Dispose();
                }
                personImg.Image = UserProfile.LoadProfilePhoto(false);
            };

            // Add To Window
            modal.AddControl(container, 1f, true, StringTable.GetString3());
        }
        #endregion

        // Default Controls
        public void ShowModal(bool asDialog, System.Action onSuccess, System.Action onClosed)
        {
            modal.Title = StringTable.RegistrationTitle();
            // load records whether one of the buttons closed the window, so onClosed isn't invoked
            // a second time when FormClosed follows.
            var load = false;

            // form closed, cleanup stuffs
            modal.FormClosed += (s, e) =>
            {
                if (!load)
                {
                    // onClosed runs here only when the window closes some other way, such as the
                    // title-bar close.
                    onClosed?.Invoke();
                }
            };

            // Close without saving
            modal.AddActionButton(StringTable.GetString10(), null, (s, e) =>
            {
                // The flag is set before Dismiss so that the FormClosed handler skips its own
                // onClosed call.
                load = true;
                // Exit
                onClosed?.Invoke();
                // Close Window
                modal.Dismiss();
            }, StringTable.GetString3(), StringTable.GetString3());

            // Register button action
            modal.PrependActionButton(StringTable.RegisterButtonText(), null, (s, e) =>
            {

                // If the registration is incomplete, a popup is shown and the handler returns. The
                // window stays open, load stays false and nothing is saved.
                if (!UserRepository.GetCurrentUser().RegistrationDone())
                {
                    var dialog = new PopupDialog(null);
                    dialog.ShowMessage(StringTable.IncompleteRegistrationTitle(), StringTable.RegistrationTitle(), StringTable.GetString129(), null, null, null, null, null);
                    return;
                }
                load = true;
                // Lock button
                if (s is Control s1)
                {
                    // The sender is disabled before saving so a second click can't save twice.
                    s1.Enabled = false;
                }
                // Save registration
                UserRepository.SaveUser(UserRepository.GetCurrentUser(), null);
                // Exit
                onSuccess?.Invoke();
                // Close Window
                modal.Dismiss();
            }, StringTable.GetString3(), StringTable.GetString3());

            #region Run modal

            // asDialog picks a blocking ShowDialog or a non-blocking Show. Either way, the
            // callbacks above do the follow-up work.
            if (asDialog)
            {
                modal.ShowDialog();
            }
            else
            {
                modal.Show();
            }
            #endregion
        }

        #endregion

    }
}
