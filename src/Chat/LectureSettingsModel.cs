/*
 * Holds the chat settings: the signed-in email, auth token, free and paid token balances, selected
 * model and maximum context size, plus a pending code, token and paid count used during sign-in.
 * The constructor loads the saved values at once, taking the email from the current user record
 * and the rest from KeyStore with defaults. SaveSettings writes them back the same way. The
 * pending fields are public and never written to storage, so they last only as long as the
 * instance. Static helpers supply the model and context choices shown in dropdowns.
 */
using System;
using System.Windows.Forms;
using App;

namespace Chat
{
   class LectureSettingsModel
   {
      public const string EmailSettingKey = "lecture_set_email";
      public const string AuthSettingKey = "lecture_set_auth";
      public const string FreeTokenSettingKey = "lecture_set_free_tok";
      public const string PaidTokenSettingKey = "lecture_set_paid_tok";
      public const string ModelSettingKey = "lecture_set_model";
      public const string MaxContextSettingKey = "lecture_set_max_context";
      public const string MaxContextLabel = "Max. no. of prior messages used in AI response";

      public const string ModelGpt35 = "GPT-3.5";
      public const string ModelGpt4 = "GPT-4";
      public const string ModelGpt4Alias = "GPT-4";
      public const string ModelGpt4Mini = "GPT-4-MINI";
      public const string ModelDeepSeek = "DEEPSEEK";
      public const string ModelGemini = "GEMINI";

      private const string DefaultModelName = "GPT-4-MINI";
      private const int DefaultMaxContext = 10;
      /// <summary>
      /// The email response fills these pending values; they move into authToken and paidTokens
      /// only after code confirmation, and ClearPending resets them.
      /// </summary>
      public string PendingCode = StringTable.GetString3();
      public string PendingAuthToken = StringTable.GetString3();
      public int PendingPaidTokens;
      private string email = StringTable.GetString3();
      private string authToken = StringTable.GetString3();
      private int freeTokens;
      private int paidTokens;
      private string model = StringTable.GetString3();
      /// <summary>
      /// The initial value is 10, and LoadSettings also falls back to 10 when nothing is stored.
      /// </summary>
      private int maxContext = 10;

      public LectureSettingsModel()
      {
         // Loading in the constructor means each new instance shows the last saved state, not the
         // unsaved changes of another instance.
         LoadSettings();
      }

      public string GetEmail()
      {
         return email;
      }

      public void SetEmail(string value)
      {
         email = value;
      }

      public string GetAuthToken()
      {
         return authToken;
      }

      public void SetAuthToken(string value)
      {
         authToken = value;
      }

      public int GetFreeTokens()
      {
         return freeTokens;
      }

      public void SetFreeTokens(int value)
      {
         freeTokens = value;
      }

      public int GetPaidTokens()
      {
         return paidTokens;
      }

      public void SetPaidTokens(int value)
      {
         paidTokens = value;
      }

      public string GetModel()
      {
         return model;
      }

      public void SetModel(string value)
      {
         model = value;
      }

      public int GetMaxContext()
      {
         return maxContext;
      }

      public void SetMaxContext(int value)
      {
         maxContext = value;
      }

      public void LoadSettings()
      {
         // The email comes from the current user rather than KeyStore. Missing KeyStore entries
         // default to the first model choice, zero tokens and a context of 10.
         email = UserRepository.GetCurrentUser().Email;
         authToken = KeyStore.GetValue(StringTable.AuthTokenKey(), StringTable.GetString3());
         model = KeyStore.GetValue(StringTable.ModelKey(), StringTable.ModelChoice1());
         freeTokens = KeyStore.GetValue(StringTable.FreeTokensKey(), 0);
         paidTokens = KeyStore.GetValue(StringTable.PaidTokensKey(), 0);
         maxContext = KeyStore.GetValue(StringTable.MaxContextKey(), 10);
      }

      public void SaveSettings()
      {
         // Every saved value is written, including the user record, so a model change also saves
         // the email and balances again.
         UserRepository.GetCurrentUser().Email = email;
         UserRepository.SaveUser(UserRepository.GetCurrentUser(), null);
         KeyStore.SetValue(StringTable.AuthTokenKey(), authToken);
         KeyStore.SetValue(StringTable.ModelKey(), model);
         KeyStore.SetValue(StringTable.FreeTokensKey(), freeTokens);
         KeyStore.SetValue(StringTable.PaidTokensKey(), paidTokens);
         KeyStore.SetValue(StringTable.MaxContextKey(), maxContext);
      }

      // Return true if authenticated
      public bool HasAuthToken()
      {
         // A null or empty token counts as signed out.
         return !string.IsNullOrEmpty(authToken);
      }

      public string ResolveModelLabel()
      {
         // Only the first two choices have their own label; any other model, including choices 3
         // and 4, gets the first label.
         if (model.Equals(StringTable.ModelChoice1())) return StringTable.ModelLabel1();
         if (model.Equals(StringTable.ModelChoice2())) return StringTable.ModelLabel2();
         return StringTable.ModelLabel1();
      }

      public void ClearPending()
      {
         PendingAuthToken = StringTable.GetString3();
         PendingPaidTokens = 0;
         PendingCode = StringTable.GetString3();
      }

      public static string[] GetModelChoices()
      {
         // A new array is built on each call, and its order is the dropdown order.
         return new string[] { StringTable.ModelChoice1(), StringTable.ModelChoice2(),
         StringTable.ModelChoice3(), StringTable.ModelChoice4() };
      }

      public static string[] GetMaxContextChoices()
      {
         // There are thirteen entries. The settings dialog parses the selected one with
         // Convert.ToInt32, so each must be an integer string.
         return new string[] { StringTable.GetString17(), StringTable.GetString13(),
         StringTable.GetString20(), StringTable.GetString15(), StringTable.GetString152(),
         StringTable.MaxContextChoice6(), StringTable.MaxContextChoice7(),
         StringTable.MaxContextChoice8(), StringTable.MaxContextChoice9(),
         StringTable.MaxContextChoice10(), StringTable.MaxContextChoice11(),
         StringTable.MaxContextChoice12(), StringTable.MaxContextChoice13() };
      }
   }
}
