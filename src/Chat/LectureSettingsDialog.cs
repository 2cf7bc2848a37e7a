/*
 * Shows a modal settings panel for the chat feature's account, token balances, model and context
 * size. It is backed by a LectureSettingsModel that loads saved values when the dialog object is
 * built. BuildDialog creates every control, wires the click and selection handlers, then calls
 * RefreshView before showing the modal. Each button opens a small nested modal or sends an
 * ApiClient request, and the request's callback writes the returned values into the shared
 * settings object, saves them and calls RefreshView. Email sign-in takes two steps: the email
 * response stores a pending code, token and paid count, and only a matching code moves them into
 * the saved settings.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Admissions;
using App;
using App.Controls;
using App.Editors;
using App.Navigation;
using Dialogs;

namespace Chat
{
   class LectureSettingsDialog
   {
      /// <summary>
      /// One settings instance is shared by every handler and nested dialog; it is read once at
      /// construction and then changed in place by each server response.
      /// </summary>
      private LectureSettingsModel settings;

      private Label emailLabel;
      private Label freeTokensLabel;
      private Label paidTokensLabel;

      /// <summary>
      /// The controls are kept as fields because RefreshView and the request callbacks change their
      /// text, visibility and enabled state after BuildDialog returns.
      /// </summary>
      private IconButton loginButton;
      private IconButton freeTokensButton;
      private IconButton buyButton;
      private IconButton refreshButton;
      private ComboBoxField modelField;

      private ComboBox modelSelector;
      private ComboBox maxContextSelector;

      /// <summary>
      /// The listener is optional; every invocation uses ?. so a null listener simply gets no
      /// notification.
      /// </summary>
      private Action<LectureSettingsModel> onSettingsChanged;

      public LectureSettingsDialog(Action<LectureSettingsModel> callback = null)
      {
         // Building the model loads the email from the current user and the other values from
         // KeyStore, so the dialog starts from the saved state.
         onSettingsChanged = callback;
         settings = new LectureSettingsModel();
      }

      public void Show()
      {
         // Each call rebuilds every control and handler from scratch and replaces the earlier
         // field references.
         BuildDialog();
      }

      private void BuildDialog()
      {
         ModalDialog dialog = ControlFactory.CreateModal(NiceViews.ModalSize.MEDIUM, NiceViews.ModalSize.LARGE);
         AddSectionHeader(dialog, StringTable.AccountSectionTitle());
         emailLabel = ControlFactory.CreateLabel(settings.GetEmail());
         dialog.AddHostedField(StringTable.EmailFieldLabel(), emailLabel);

         // One height is shared by the four clickable labels; login and buy are 120 wide, free
         // tokens and refresh are 160.
         int buttonHeight = 32;
         loginButton = ControlFactory.CreateClickableLabel(StringTable.LoginButtonText(), 120, buttonHeight, 0, 0,
            Theme.LinkColor, ZenteVia.Properties.Resources.edit_pen);
         freeTokensButton = ControlFactory.CreateClickableLabel(StringTable.FreeTokensButtonText(), 160, buttonHeight, 0, 0,
            Theme.LinkColor, ZenteVia.Properties.Resources.restart);

         dialog.AddControl(loginButton, 0f);
         dialog.AddControl(freeTokensButton, 0f);

         AddSectionHeader(dialog, StringTable.TokensSectionTitle());
         // This is the initial token text; RefreshView rewrites both labels with the same format
         // before the dialog is shown.
         paidTokensLabel = ControlFactory.CreateLabel(settings.GetPaidTokens().ToString(StringTable.NumberFormat()));
         freeTokensLabel = ControlFactory.CreateLabel(settings.GetFreeTokens().ToString(StringTable.NumberFormat()));

         dialog.AddHostedField(StringTable.PaidTokensFieldLabel(), paidTokensLabel, 0.5f);
         dialog.AddHostedField(StringTable.FreeTokensFieldLabel(), freeTokensLabel, 0.5f);

         buyButton = ControlFactory.CreateClickableLabel(StringTable.BuyTokensButtonText(), 120, buttonHeight, 0, 0,
            Theme.LinkColor, ZenteVia.Properties.Resources.buy);
         refreshButton = ControlFactory.CreateClickableLabel(StringTable.RefreshTokensButtonText(), 160, buttonHeight, 0, 0,
            Theme.LinkColor, ZenteVia.Properties.Resources.transaction);

         dialog.AddControl(buyButton, 0f);
         dialog.AddControl(refreshButton, 0f);

         AddSectionHeader(dialog, StringTable.ModelSectionTitle());
         string[] models = LectureSettingsModel.GetModelChoices();
         // The saved model string is passed as the initial selection of the model dropdown.
         modelField = dialog.AddDropDown(StringTable.ModelFieldLabel(), models.ToList(), 0.5f, settings.GetModel());
         modelSelector = modelField.Selector;
         modelField.SetShowHint(true);
         modelField.SetHintText(settings.ResolveModelLabel());
         // The handler is attached after the initial selection is set, so building the dialog does
         // not trigger a save or a callback.
         modelSelector.SelectedIndexChanged += OnModelChanged;

         string[] contextChoices = LectureSettingsModel.GetMaxContextChoices();
         // The saved integer is passed as text for the initial selection; for example, a saved 10
         // is passed as "10".
         var contextField = dialog.AddDropDown(StringTable.MaxContextFieldLabel(), contextChoices.ToList(), 0.5f,
           settings.GetMaxContext().ToString());
         maxContextSelector = contextField.Selector;
         contextField.SetShowHint(true);
         contextField.SetHintText(StringTable.MaxContextHint());
         maxContextSelector.SelectedIndexChanged += OnMaxContextChanged;

         loginButton.Click += OnLoginClicked;
         freeTokensButton.Click += OnFreeTokensClicked;
         buyButton.Click += OnBuyClicked;
         refreshButton.Click += OnRefreshClicked;

         // This must run after all four buttons and both token labels exist, because it uses them;
         // it sets the login text and the free-tokens visibility from the auth state.
         RefreshView();

         dialog.Title = StringTable.SettingsTitle();
         dialog.AddCancelButton(StringTable.GetString10());
         dialog.ShowDialog();
      }

      private void RefreshView()
      {
         // Syncs the account and token controls with settings after each successful server
         // response. It also re-enables buy and refresh; refresh is disabled while a RefreshTokens
         // request is in flight.
         loginButton.Text = settings.HasAuthToken() ? StringTable.ChangeEmailButtonText() : StringTable.LoginButtonText();
         // The free-tokens button stays hidden until an auth token exists, because that request
         // sends the token.
         freeTokensButton.Visible = settings.HasAuthToken();
         freeTokensLabel.Text = settings.GetFreeTokens().ToString(StringTable.NumberFormat());
         paidTokensLabel.Text = settings.GetPaidTokens().ToString(StringTable.NumberFormat());
         refreshButton.Enabled = true;
         buyButton.Enabled = true;
      }

      private void ShowEmailSetup()
      {
         // A code left pending by an earlier email request on this instance skips straight to code
         // entry. Pending values live only in memory, so a new dialog instance starts without
         // them.
         if (!string.IsNullOrEmpty(settings.PendingCode))
         {
            ShowCodeConfirmation();
            return;
         }

         string dialogTitle = StringTable.EmailDialogTitle();
         var dialog = ControlFactory.CreateModal(NiceViews.ModalSize.SMALL, NiceViews.ModalSize.SMALL);
         var emailInput = dialog.AddTextField(StringTable.EmailFieldLabel(), 1f, settings.GetEmail(), false, StringTable.GetString3(),
            FieldValidator.CreateEmailField(StringTable.EmailFieldLabel(), false));
         dialog.Title = dialogTitle;
         dialog.AddCancelButton(StringTable.GetString130());
         dialog.AnchorTop = true;
         // OnSaveClicked is a local function, so it captures dialog and emailInput from this call.
         dialog.PrependActionButton(StringTable.LoginButtonText(), null, OnSaveClicked,
            StringTable.GetString3(), StringTable.GetString3());
         dialog.ShowDialog();

         void OnSaveClicked(object sender, EventArgs args)
         {
            // If the email input is invalid, the modal stays open and nothing is sent.
            if (!dialog.AreInputsValid()) return;

            string email = emailInput.GetValue();
            // The email goes into both the current user record and settings before the request, so
            // it is kept even if the request fails.
            UserRepository.GetCurrentUser().Email = email;
            settings.SetEmail(email);
            UserRepository.SaveUser(UserRepository.GetCurrentUser(), null);

            // Login stays disabled until OnEmailResponse runs, which blocks a second request while
            // this one is in flight.
            loginButton.Enabled = false;
            dialog.Dismiss();
            ApiClient client = new ApiClient();
            client.PostEmpty(OnEmailResponse);
         }

         void OnEmailResponse(ApiResponse response)
         {
            loginButton.Enabled = true;

            if (!response.IsSuccess())
            {
               ControlFactory.ShowMessageDialog(response.GetMessage(), dialogTitle, StringTable.GetString3());
               return;
            }

            // The data dictionary must hold the code, token, free and paid keys; a missing key
            // makes the indexer throw KeyNotFoundException.
            var data = response.GetValue<Dictionary<string, object>>(StringTable.DataResponseKey());
            settings.PendingCode = data[StringTable.CodeResponseKey()].ToString();
            settings.PendingAuthToken = data[StringTable.TokenResponseKey()].ToString();
            // Free tokens are applied at once. The token and the paid count are held as pending
            // until the code matches. Nothing is saved at this point.
            settings.SetFreeTokens(Convert.ToInt32(data[StringTable.FreeTokensResponseKey()]));
            settings.PendingPaidTokens = Convert.ToInt32(data[StringTable.PaidTokensResponseKey()]);

            // Goes straight into code entry now that the pending values are set.
            ShowCodeConfirmation();
         }
      }

      /// <summary>
      /// Second sign-in step: compares the typed code with PendingCode and, on a match, moves the
      /// pending token and paid count into the saved settings.
      /// </summary>
      private void ShowCodeConfirmation()
      {
         string dialogTitle = StringTable.EmailDialogTitle();
         var dialog = ControlFactory.CreateModal(NiceViews.ModalSize.SMALL, NiceViews.ModalSize.MEDIUM);
         dialog.AddLabel(StringTable.CodeSentMessage(), true, System.Drawing.ContentAlignment.TopLeft, 0f, 1f);
         var codeInput = dialog.AddTextField(StringTable.CodeFieldLabel(), 1f, StringTable.GetString3());
         dialog.Title = dialogTitle;
         dialog.PrependActionButton(StringTable.LoginButtonText(), null, OnConfirmClicked,
            StringTable.GetString3(), StringTable.GetString3());
         dialog.ShowDialog();

         void OnConfirmClicked(object sender, EventArgs args)
         {
            string code = codeInput.GetValue().Trim();
            // An empty or all-space entry returns without closing the modal, so the user can try
            // again.
            if (string.IsNullOrEmpty(code)) return;

            dialog.Dismiss();
            // The comparison is ordinal and case-sensitive after trimming; for example, " 1234 "
            // matches a pending "1234".
            if (!code.Equals(settings.PendingCode))
            {
               // On a mismatch the pending values stay set, so the next login click reopens this
               // code step.
               ControlFactory.ShowMessageDialog(StringTable.VerificationMessage(), dialogTitle, StringTable.GetString3());
               return;
            }

            settings.SetAuthToken(settings.PendingAuthToken);
            settings.SetPaidTokens(settings.PendingPaidTokens);
            // Clearing the pending fields stops a later login click from reopening code entry;
            // SaveSettings does not write them.
            settings.ClearPending();
            settings.SaveSettings();

            NoticeDialog.ShowNotice(dialogTitle, StringTable.VerificationMessage());
            RefreshView();
         }
      }

      /// <summary>
      /// Asks for confirmation, then requests free tokens with the stored auth token; the response
      /// replaces the token and both balances.
      /// </summary>
      private void ShowFreeTokens()
      {
         var dialog = ControlFactory.CreateModal(NiceViews.ModalSize.SMALL, NiceViews.ModalSize.SMALL);
         dialog.AddLabel(StringTable.FreeTokensMessage(), false, ContentAlignment.MiddleCenter, 1f, 1f);
         string dialogTitle = StringTable.FreeTokensButtonText();
         dialog.Title = dialogTitle;
         dialog.AddCancelButton(StringTable.GetString130());
         dialog.PrependActionButton(StringTable.GetTokensButtonText(), null, OnGetTokensClicked,
            StringTable.GetString3(), StringTable.GetString3());
         dialog.ShowDialog();

         void OnGetTokensClicked(object sender, EventArgs args)
         {
            // The button stays disabled until OnTokensResponse runs, whichever way the request
            // ends.
            freeTokensButton.Enabled = false;
            dialog.Dismiss();
            ApiClient client = new ApiClient();
            client.PostSingleValue(settings.GetAuthToken(), OnTokensResponse);
         }

         void OnTokensResponse(ApiResponse response)
         {
            freeTokensButton.Enabled = true;
            if (!response.IsSuccess())
            {
               ControlFactory.ShowMessageDialog(response.GetMessage(), dialogTitle, StringTable.GetString3());
               return;
            }

            var data = response.GetValue<Dictionary<string, object>>(StringTable.DataResponseKey());
            // The server's token overwrites the stored one before saving.
            settings.SetAuthToken(data[StringTable.TokenResponseKey()].ToString());
            settings.SetFreeTokens(Convert.ToInt32(data[StringTable.FreeTokensResponseKey()]));
            settings.SetPaidTokens(Convert.ToInt32(data[StringTable.PaidTokensResponseKey()]));

            settings.SaveSettings();
            NoticeDialog.ShowNotice(dialogTitle, response.GetMessage());
            RefreshView();
         }
      }

      /// <summary>
      /// Lets the user enter an amount, shows a price badge worked out from it, and asks the server
      /// for a payment link for that amount.
      /// </summary>
      private void ShowPurchase()
      {
         string dialogTitle = StringTable.BuyDialogTitle();
         var dialog = ControlFactory.CreateModal(NiceViews.ModalSize.SMALL, NiceViews.ModalSize.MEDIUM);
         RoundedLabel amountLabel = ControlFactory.CreateTextBadge(StringTable.GetString49(), Theme.InputColor, FontSet.LargeBoldFont);
         dialog.AddControl(amountLabel, 0.5f);
         // The range prompt limits the amount to between 50000 and 10000000.
         var amountInput = dialog.AddTextField(StringTable.AmountFieldLabel(), 1f, StringTable.GetString3(),
               false, StringTable.GetString3(), PromptFactory.BuildRangePrompt(StringTable.AmountFieldName(), 50000, 10000000));
         // The handler is attached before the default text is set, so setting that text fires
         // TextChanged and fills the badge right away.
         amountInput.GetTextBox().TextChanged += OnAmountChanged;
         amountInput.GetTextBox().Text = StringTable.DefaultAmount();

         dialog.Title = dialogTitle;
         dialog.AddCancelButton(StringTable.GetString130());
         dialog.PrependActionButton(StringTable.BuyTokensButtonText(), null, OnPurchaseClicked,
            StringTable.GetString3(), StringTable.GetString3());
         dialog.ShowDialog();

         void OnAmountChanged(object sender, EventArgs args)
         {
            // Invalid or out-of-range input leaves the badge showing its last value.
            if (!amountInput.ValidateInput()) return;

            int amount = Convert.ToInt32(amountInput.GetValue());
            // Integer division drops the last two digits; for example, an amount of 123456 shows
            // 1234 in PriceFormat after the currency prefix.
            amountLabel.Text = StringTable.CurrencyPrefix() + (amount / 100).ToString(StringTable.PriceFormat());
         }

         void OnPurchaseClicked(object sender, EventArgs args)
         {
            // This uses the same validation as the badge; an invalid amount keeps the modal open.
            if (!dialog.AreInputsValid()) return;

            int amount = Convert.ToInt32(amountInput.GetValue());
            dialog.Dismiss();
            ApiClient client = new ApiClient();
            client.PostIdAndName(amount, settings.GetAuthToken(), OnPurchaseResponse);
         }

         void OnPurchaseResponse(ApiResponse response)
         {
            if (!response.IsSuccess())
            {
               ControlFactory.ShowMessageDialog(response.GetMessage(), dialogTitle, StringTable.GetString3());
               return;
            }

            var data = response.GetValue<Dictionary<string, object>>(StringTable.DataResponseKey());
            string url = data[StringTable.UrlResponseKey()].ToString();
            // The link opens only when the user presses the open-link button, through the OpenUrl
            // callback that captures url.
            ControlFactory.ShowMessageDialog(response.GetMessage(), dialogTitle, StringTable.OpenLinkButtonText(), OpenUrl);

            void OpenUrl(ModalDialog messageDialog)
            {
               Uri link;
               // Only an absolute http or https URI is passed to Process.Start; any other value is
               // dropped without a message.
               if (Uri.TryCreate(url, UriKind.Absolute, out link) &&
                  (link.Scheme == Uri.UriSchemeHttp || link.Scheme == Uri.UriSchemeHttps))
               {
                  System.Diagnostics.Process.Start(link.AbsoluteUri);
               }
            }
         }
      }

      /// <summary>
      /// Asks the server for the current balances using the stored auth token and saves them.
      /// </summary>
      private void RefreshTokens()
      {
         string dialogTitle = StringTable.RefreshDialogTitle();
         // The button is enabled again by RefreshView on a successful response.
         refreshButton.Enabled = false;
         ApiClient client = new ApiClient();
         client.PostValueOnly(settings.GetAuthToken(), OnRefreshResponse);

         void OnRefreshResponse(ApiResponse response)
         {
            // Unlike the free-tokens path, this keeps the existing auth token and updates only the
            // two balances.
            if (response.IsSuccess())
            {
               var data = response.GetValue<Dictionary<string, object>>(StringTable.DataResponseKey());
               settings.SetFreeTokens(Convert.ToInt32(data[StringTable.FreeTokensResponseKey()]));
               settings.SetPaidTokens(Convert.ToInt32(data[StringTable.PaidTokensResponseKey()]));

               settings.SaveSettings();
               NoticeDialog.ShowNotice(dialogTitle, response.GetMessage());
               RefreshView();
            }
            else
            {
               ControlFactory.ShowMessageDialog(response.GetMessage(), dialogTitle, StringTable.GetString3());
            }
         }
      }

      /// <summary>
      /// Adds a section header across the full width (factor 1), in the secondary color and medium
      /// bold font.
      /// </summary>
      private void AddSectionHeader(ModalDialog dialog, string title)
      {
         LabeledDivider header = ControlFactory.CreateTextBox(title, 100, 0, 0);
         header.ForeColor = Theme.SecondaryColor;
         header.Font = FontSet.MediumBoldFont;
         dialog.AddControl(header, 1f);
      }

      private void OnModelChanged(object sender, EventArgs args)
      {
         // SelectedItem is one of the GetModelChoices strings and is stored as it is.
         settings.SetModel(modelSelector.SelectedItem.ToString());
         // The hint is recomputed and the field invalidated so that the new label is repainted.
         modelField.SetHintText(settings.ResolveModelLabel());
         modelField.Invalidate();
         // The model is saved before the listener is told, so a listener that reads KeyStore sees
         // the new model.
         settings.SaveSettings();
         onSettingsChanged?.Invoke(settings);
      }

      private void OnMaxContextChanged(object sender, EventArgs args)
      {
         // Every context choice must parse as an integer, or Convert.ToInt32 throws
         // FormatException.
         settings.SetMaxContext(Convert.ToInt32(maxContextSelector.SelectedItem.ToString()));
         settings.SaveSettings();
         onSettingsChanged?.Invoke(settings);
      }

      private void OnLoginClicked(object sender, EventArgs args)
      {
         // Each of the four click handlers only forwards to its flow, which builds a fresh modal
         // or request on every click.
         ShowEmailSetup();
      }

      private void OnFreeTokensClicked(object sender, EventArgs args)
      {
         ShowFreeTokens();
      }

      private void OnBuyClicked(object sender, EventArgs args)
      {
         ShowPurchase();
      }

      private void OnRefreshClicked(object sender, EventArgs args)
      {
         RefreshTokens();
      }
   }
}
