using System.Collections.Generic;

namespace App.Navigation {
    /// <summary>
    /// The const members are copied into the code that uses them when it is compiled, so reading
    /// them never runs the static initializers below. Editing a const only takes effect in code
    /// that is rebuilt against the new value.
    /// </summary>
    static class UiStrings {
        // These constants represent text in the application interface which are static
        public const string OopsTitle = "Oops...";
        public const string SelectSubjectPrompt = "Please select a subject";
        public const string SetTotalTimePrompt = "Please set the total time";
        public const string UsernameLengthError = "Please provide a username with 2 or more characters.";
        /// <summary>
        /// The leading space lets this be appended straight after a name without adding a
        /// separator.
        /// </summary>
        public const string NotActivatedSuffix = " (Not Activated)";
        public const string ProductKeyTitle = "Product Key";
        public const string ActivationTitle = "Activation";
        public const string WrongActivationKeyMessage = "You entered a wrong activation key";
        public const string ActivationSuccessMessage = "Successfully Activated!";
        public const string EnterActivationKeyPrompt = "Enter Your Activation Key";
        public const string NoActivationKeyMessage = "You do not have an Activation Key.\nPlease activate.";
        public const string SelectionIgnoredMessage = "Your selection will be ignored until you activate";
        public const string ViewCorrectionHint = "View correction by clicking the 'Correction' tab above.";
        public const string EnglishKitRunningMessage = "EnglishKit is already running";
        public const string MathSolverRunningMessage = "MathSolver is already running";
        /// <summary>
        /// This needs four format arguments, {0} to {3}, or string.Format throws a FormatException.
        /// A literal brace in this text would have to be doubled. The \r\n pairs give line breaks
        /// in Windows Forms text boxes.
        /// </summary>
        public const string NoInternetErrorReportMessage = "Unable to access the internet\r\n\r\nBut...\r\n\r\nYou can still send the error report by texting:\r\n\r\nERROR-{0}-{1}-{2}\r\n\r\nTo: {3}";
        public const string ProcessingUpper = "PROCESSING...";
        public const string ProvidePasswordPrompt = "Provide a password";
        public const string OopsCaption = "Oops...";
        public const string HmmCaption = "Hmm...";
        public const string NextStepCaption = "Next Step...";
        /// <summary>
        /// {0} is the required PIN length. InvalidPinMessage takes the same number through its own
        /// {0}.
        /// </summary>
        public const string EnterPinFormat = "Enter your PIN ({0} characters)";
        public const string ProvidePinPrompt = "Provide PIN";
        public const string InvalidPinMessage = "You entered an invalid PIN.\nPIN must have {0} characters.";
        /// <summary>
        /// This takes three arguments. {2} sits right after "minute." with no separator, so
        /// whatever fills it supplies its own leading line breaks; ActivationKeyWebInstruction
        /// starts with "\n\n" for that reason.
        /// </summary>
        public const string ActivationKeyTextInstruction = "Get your activation key by texting exactly:\n\n{0}\n\n To: {1}\n\nYou should get an automated response within a minute.{2}";
        /// <summary>
        /// The leading "\n\n" separates this text from the sentence it is appended after. {0} is
        /// the only argument.
        /// </summary>
        public const string ActivationKeyWebInstruction = "\n\n OR\n visit {0} \n to generate the activation key.";
        public const string SaveResultErrorTitle = "Error Occured While Saving Result";
        public const string BackButton = "Back";
        public const string ContinueButton = "Continue";
        public const string ActivationKeyReceivedPrompt = "Enter the Activation Key you received \nvia SMS or online.";
        public const string LastStepTitle = "Last Step";
        public const string ActivateButton = "Activate";
        public const string ActivateOnlineTitle = "Activate Product Online";
        public const string ProductKeyLabel = "Product Key";
        public const string CancelButton = "Cancel";
        public const string GotItButton = "Got It";
        public const string HowToBuyTitle = "How To Buy";
        public const string CustomerCareTitle = "Customer Care";
        public const string NotActivatedMessage = "You have not activated this product.";
        public const string NotActivatedCoreDisabledMessage = "You have not activated this product. The core features have been disabled.";
        public const string ActivateNowButton = "Activate Now";
        public const string BuyOnlineButton = "Buy Online";
        public const string BuyOptionsTitle = "Buy Options";
        public const string DictionaryTitle = "Dictionary";
        public const string NotFoundFormat = "{0} Not Found";
        public const string SelectSubjectWarning = "Please select a subject";
        public const string TypeWordPrompt = "Please type a word or phrase";
        public const string TypeCoursePrompt = "Please type a course";
        public const string CourseNotFoundMessage = "Course not found";
        public const string SelectSubjectPlaceholder = "- Select A Subject -";
        public const string ViewCorrectionsLink = "Click Here To View Corrections";
        public const string AboutFormat = "About {0}";
        public const string DictionaryLoadErrorMessage = "An error occured while preparing the dictionary. It is likely this application was not properly installed. Please reinstall the application or contact the customer care ({0}) for assistance.";
        public const string DictionaryLockedMessage = "You cannot access the dictionary until you have finished your exam.";
        public const string NoInternetMessage = "No access to the internet.";
        public const string KeyboardShortcutsHelp = "1. To view next question: \r\n    Click on 'Next' button or press the Right-Key or press 'N'.\r\n\r\n2. To view previous question:\r\n    Click on 'Previous' button or press the Left-Key or press 'P'\r\n\r\n3. To select an option quickly:\r\n    Press 'A' or '1' for option A, 'B' or '2' for option B and so on.\r\n\r\n4. To submit after completing a test:\r\n    Click on 'Submit' button or press 'S'.\r\n\r\n5. To reverse (do not intend to go further to submit) after clicking the submit button:\r\n    Press 'R'.\r\n\r\n6. To confirm submission of exam after clicking the submit button:\r\n    Press 'Y'.\r\n\r\n7. To voice out a question:\r\n    Press the 'Voice' icon or 'V'\r\n\r\n8. To view correction after submission:\r\n    Click on the 'Correction' tab just below the 'Submit' button.\r\n\r\n9. To log out of the exam:\r\n    Click on the 'Log Out' button at the top left corner.\r\n";
        /// <summary>
        /// "[ExamName]" is a literal token, not a format placeholder. The same token appears in
        /// LiteratureBooksTitle and ChallengeTitle.
        /// </summary>
        public const string PracticeForExamTitle = "Practice For [ExamName]";
        public const string OfflineQuestionCountFormat = "With {0} questions offline";
        public const string ClassroomTitle = "Classroom";
        public const string StudyMaterialsDescription = "Study Materials, Exercises and AI Tutor";
        public const string LiteratureBooksTitle = "[ExamName] Literature Books";
        public const string LiteratureBooksDescription = "Summary of prescribed literature textbooks";
        public const string CareerInstitutionsTitle = "Career And Institutions";
        public const string CareerInstitutionsDescription = "Find the career and institution that match your interest";
        public const string VocaboTitle = "Vocabo";
        public const string VocaboDescription = "Build your vocabulary while having fun";
        public const string DictionaryMenuTitle = "Dictionary";
        public const string DictionaryDescription = "Get definitions of words offline";
        public const string MathSolverTitle = "MathSolver";
        public const string MathSolverDescription = "Get your math problems solved step by step";
        public const string EnglishKitTitle = "EnglishKit";
        public const string EnglishKitDescription = "Learn English from A to Z";
        public const string BookmarksTitle = "Bookmarks";
        public const string ResultHistoryTitle = "Result History";
        public const string LeaderboardTitle = "Leaderboard";
        public const string EducationalGamesTitle = "Educational Games";
        public const string EducationalGamesDescription = "All about fun and learning";
        public const string VirtualAssistantTitle = "Virtual Assistant";
        public const string VirtualAssistantDescription = "Find quick answers to most requests offline";
        public const string ChallengeTitle = "[ExamName] Challenge";
        public const string ChallengeDescription = "Compete in real time with your peers and win prizes";
        public const string PerformanceAnalysisTitle = "Performance Analysis";
        public const string PerformanceAnalysisDescription = "Insightful analysis on your result";
        public const string QuestionSearchTitle = "Question Search";
        public const string QuestionSearchDescription = "Search questions quickly and easily";
        public const string ChiefExaminersReportTitle = "Chief Examiners' Report";
        public const string ChiefExaminersReportDescription = "Study important observations from the chief examiners";
        public const string VirtualLabsTitle = "Virtual Labs";
        public const string VirtualLabsDescription = "Simulate science experiments virtually";
        public const string LeaderboardLoadErrorMessage = "Unable to get leaderboard data. \nPlease check if you have access to the internet and then try agian.";
        public const string ProcessingCaption = "Processing ...";
        public const string FullNameLabel = "Full Name";
        public const string PhoneNumberLabel = "Phone Number";
        public const string StateLabel = "State";
        /// <summary>
        /// This is a single comma-separated string with no space after each comma, so Split(',')
        /// gives the exact names in this order: 37 entries. "AKWA IBOM" and "CROSS RIVER" keep
        /// their inner spaces. Adding a space after a comma would put a leading space on the next
        /// entry.
        /// </summary>
        public const string NigerianStatesList = "ABIA,ADAMAWA,AKWA IBOM,ANAMBRA,BAUCHI,BAYELSA,BENUE,BORNO,CROSS RIVER,DELTA,EDO,EBONYI,EKITI,ENUGU,FCT,GOMBE,IMO,JIGAWA,KADUNA,KANO,KATSINA,KEBBI,KOGI,KWARA,LAGOS,NIGER,OGUN,ONDO,OSUN,OYO,NASSARAWA,PLATEAU,RIVERS,SOKOTO,TARABA,YOBE,ZAMFARA";
        public const string UserProfileTitle = "User Profile";
        public const string SaveButton = "Save";
        public const string MrhsSettingKey = "mrhs_key";
        public const string MghsSettingKey = "mghs_key";
        public const string MapTitle = "Map";
        public const string MillionaireTitle = "Millionaire";
        /// <summary>
        /// {0} is the only argument. "\n\n" gives blank lines between the sentences.
        /// </summary>
        public const string MillionaireIntroMessage = "Answer 15 questions straight to win {0}. \n\nThis is Who Wants To Be A Millionaire. \n\nLet the game begin!";
        public const string MillionaireSettingKey = "millionhs_key";
        public const string FameTitle = "Fame";
        public const string FameIntroMessage = "This is {0} of Fame!\n\nShow what you've got!";
        public const string GameSettingKey = "gamehs_key";
        /// <summary>
        /// This takes two arguments: {0} is the count answered correctly and {1} is the total.
        /// </summary>
        public const string GameOverMessage = "Game over!\n\nYou correctly answered {0} out of {1}.";
        /// <summary>
        /// The bracketed tokens are literal text to be replaced. string.Replace is case-sensitive,
        /// so a replacement key must match each token's spelling and case exactly.
        /// </summary>
        public const string ActivationSmsInstruction = "In order to verify your PIN and generate your activation key, use your phone to send the text message below to [SMSParserNumber]. \r\n\r\nACTIVATE * [ProductShortName] * [ProductKey] * [PIN]\r\n\r\nNote that you should receive an SMS containing your activation key via the same phone you used in sending the text message. You should most likely get a reply in a minute.";
        /// <summary>
        /// This must stay identical to the "[PIN]" token in ActivateSmsTemplate and
        /// ActivationSmsInstruction, or the PIN is never substituted.
        /// </summary>
        public const string PinPlaceholder = "[PIN]";
        public const string ActivateSmsTemplate = "ACTIVATE * [ProductShortName] * [ProductKey] * [PIN]";
        public const string InvalidMobileNumberMessage = "You provided an invalid mobile number. Please correct it.";
        /// <summary>
        /// The verbatim prefix changes nothing here because the text has no escapes. The value is
        /// the same as an ordinary literal.
        /// </summary>
        public const string ActivateCommand = @"activate";
        public const string ActivationKeyCode = @"ak";
        public const string ProductKeyCode = @"pk";
        public const string ActivationKeyLabel = "Activation Key";
        public const string RestartTitle = "Restart";
        public const string RestartNowButton = "Restart Now";
        public const string RestartApplicationTitle = "Restart Application";
        public const string LaterButton = "Later";
        public const string SalesCommand = "sales";
        /// <summary>
        /// "[STATE]" and "[CITY]" match StatePlaceholder and CityPlaceholder character for
        /// character. Keep them in step if either one changes.
        /// </summary>
        public const string BuySmsTemplate = "BUY * [STATE] * [CITY]";
        public const string InvalidStateMessage = "The state you provided is not valid. Please correct it before you retry.";
        public const string InvalidCityMessage = "The city you provided is not valid. Please correct it before you retry.";
        public const string StatePlaceholder = "[STATE]";
        public const string CityPlaceholder = "[CITY]";
        public const string SmsPlaceholder = "[SMS]";
        public const string PayCardKey = @"pay_card";
        public const string EmailKey = @"email";
        public const string PayListenKey = @"pay_listen";
        public const string CardKey = @"card";
        public const string ReferenceKey = @"ref";
        public const string PaymentTitle = "Payment";
        public const string FailedPaymentTitle = "Failed Payment";
        public const string SuccessfulPaymentTitle = "Successful Payment";
        public const string OkayButton = "Okay";
        public const string PrintButton = "Print";
        public const string CloseButton = "Close";
        /// <summary>
        /// This contains the same "[WORD]" token as WordPlaceholder, and
        /// ActivationRequiredMeaningMessage does too.
        /// </summary>
        public const string WordNotFoundMessage = "Oops! '[WORD]' is not in my dictionary. Please try another word or check the spelling.'";
        public const string WordPlaceholder = "[WORD]";
        public const string HtmlMessageKey = "html_message";
        public const string NoPaymentMethodMessage = "You did not select a payment method. Please select a method if you want to retry.";
        public const string InvalidAmountMessage = "You did not provide a valid amount. Please correct it and retry.";
        public const string InvalidBankNameMessage = "You provided an invalid bank name. Please correct it and retry.";
        public const string InvalidNameMessage = "The name you provided is invalid. Please correct it and retry.";
        /// <summary>
        /// Each bracketed token is literal text that the caller replaces. The matching is
        /// case-sensitive.
        /// </summary>
        public const string PaymentSmsTemplate = "[ProductShortName] * [ProductKey] * [Amount] * [Method] * [Bank] * [Name]";
        public const string AmountPlaceholder = "[AMOUNT]";
        public const string BankPlaceholder = "[BANK]";
        public const string MethodPlaceholder = "[METHOD]";
        public const string NamePlaceholder = "[NAME]";
        /// <summary>
        /// "[SupportPhoneNumber]" and "[SMS]" are literal tokens. "[SMS]" matches SmsPlaceholder.
        /// </summary>
        public const string PaymentVerificationInstruction = "Your payment needs to be verified by a real customer care agent. Payment confirmation typically takes 20 minutes or less. After confirmation you will receive your activation key via SMS or WhatsApp. Once you have your activation key, proceed with the activation. \r\n\r\nUse your phone to send the message below to [SupportPhoneNumber] via SMS or WhatsApp. \r\n\r\n[SMS]";
        public const string LicenseTermsTitle = "License Terms And Conditions";
        public const string InvalidActivationKeyMessage = "You provided an invalid activation key.";
        public const string OldSiKey = @"old_si";
        public const string NewSiKey = @"new_si";
        public const string RecoverLicenseInternetMessage = "You need access to the internet to recover your license.";
        public const string MessageKey = @"message";
        public const string FlagKey = @"flag";
        public const string EnglishLanguagePrefix = @"English Language, ";
        public const string ActivationRequiredContentMessage = "[Sorry for interrupting your learning. You need to activate this app to view this content]";
        public const string ActivationRequiredMeaningMessage = "Sorry for interrupting your learning. You need to activate this app to view the meaning of '[WORD]'. You can only get the meaning of words starting with letter A.";
        /// <summary>
        /// This takes two arguments. The \r\n pairs put the heading on its own line, with a blank
        /// line above it and a line break after {1}.
        /// </summary>
        public const string DictionaryHeaderFormat = "\r\n{0} DICTIONARY\r\n{1}\r\n";
        public const string ProductActivationTitle = "Product Activation";
        public const string ActivateWithKeyButton = "Activate With Key";
        public const string ActivateWithPinButton = "Activate With PIN";
        public const string BuyActivationKeyButton = "Buy Activation Key";
        /// <summary>
        /// The 12 here matches the length stated in ActivationKeyExplanation. Keep the two texts in
        /// agreement.
        /// </summary>
        public const string ActivationKeyEntryPrompt = "Enter Activation key (12 characters)";
        public const string PinLabel = "PIN";
        public const string SendViaLabel = "Send Via";
        /// <summary>
        /// Split(',') gives two options, "SMS" then "Internet". Code that picks by index depends on
        /// this order.
        /// </summary>
        public const string SendViaOptions = "SMS,Internet";
        public const string ProceedButton = "Proceed";
        public const string SendSmsButton = "Send SMS";
        /// <summary>
        /// "[ProductName]" is a literal token to be replaced, not a format placeholder.
        /// </summary>
        public const string ActivationSuccessRestartMessage = "[ProductName] is successfully activated! \r\n\r\nYou need to restart the app for it to take full effect.\r\n\r\nYou are now set to learn differently!";
        public const string ActivationSuccessTitle = "Successful Activation";
        public const string EmailAddressLabel = "Email Address";
        public const string ProceedWithPaymentButton = "Proceed With Payment";
        public const string PayWithCardOrBankOption = "Pay With Card or Bank";
        public const string TransferBankDepositOption = "Transfer / Bank Deposit";
        public const string BuyFromSalesOutletOption = "Buy From A Sales Outlet";
        public const string OnlinePaymentInstruction = "You will be redirected to a secured payment portal to complete the payment. \r\n\r\nAfter a successful payment this app will automatically activate itself. Also, you will receive your activation key via SMS and email.";
        public const string NairaSymbol = "₦";
        public const string PriceLabel = "Price";
        public const string PostPaymentInstruction = "After payment, fill the form on the right. Your details will be forwarded to a customer care agent for further processing. You will receive your activation key via SMS.\nFor more enquiries contact [SupportPhoneNumber], [SupportEmailAddress].";
        public const string PaymentMethodLabel = "Payment Method";
        public const string DepositorNameLabel = "Depositor Name";
        public const string PaidBankLabel = "Which Bank Did You Pay To";
        /// <summary>
        /// Split(',') gives eight entries in this order. "ATM Transfer" keeps its inner space.
        /// </summary>
        public const string PaymentMethodOptions = "Deposit,Transfer,PAGA,eTranzact,QuickTeller,EazyMoney,ATM Transfer,Others";
        public const string CopySmsButton = "Copy SMS";
        public const string CityLabel = "City";
        public const string CityLgaLabel = "City / Local Government";
        public const string CopyButton = "Copy";
        public const string NameLabel = "Name";
        public const string ChangeButton = "Change";
        public const string ClearButton = "Clear";
        public const string SearchButton = "Search";
        public const string TypeWordPlaceholder = "Type a word or phrase";
        public const string TypeCoursePlaceholder = "Type a course";
        /// <summary>
        /// This takes two arguments. The trailing \r\n\r\n leaves a blank line before the text that
        /// follows it.
        /// </summary>
        public const string WordSuggestionFormat = "Note: '{0}' does not exist in my dictionary. It seems you intend to type '{1}'.\r\n\r\n";
        public const string RulesTitle = "The Rules";
        public const string CompetitionTitle = "Competition";
        public const string ScoreboardTitle = "Scoreboard";
        public const string NotificationLabel = "Notification";
        public const string NotificationsTitle = "Notifications";
        public const string MathRushTitle = "Math Rush";
        public const string EducationalGamesLabel = "Educational Games";
        public const string UsernameLabel = "Username";
        public const string UsernameExampleFormat = "Username (E.g. {0})";
        public const string ShowAnswerButton = "Show Answer";
        public const string HideAnswerButton = "Hide Answer";
        public const string NextButton = "Next";
        public const string PreviousButton = "Previous";
        public const string QuestionLabel = "Question";
        public const string ExplanationLabel = "Explanation";
        public const string GetStartedButton = "Get Started";
        public const string ObjectiveLabel = "Objective";
        public const string SelectSubjectsPrompt = "Select One or More Subjects";
        public const string SubmitButton = "Submit";
        public const string AlreadyBookmarkedMessage = "This question has already been bookmarked";
        public const string CannotBookmarkTitle = "Cannot Bookmark Question";
        public const string ErrorOccurredTitle = "Error Occurred";
        /// <summary>
        /// {0} is the only argument. The "\n" breaks lay the message out on separate lines.
        /// </summary>
        public const string BookmarkSuccessMessage = "Question successfully bookmarked\n\nQuestion ID: {0}\n\nView bookmarked questions via the home page \nClick the Bookmarks menu on the home page Toolbar.";
        public const string DoneButton = "Done";
        public const string IdKey = "id";
        public const string EndExamConfirmation = "Do you really want to end the exam now?";
        public const string YesButton = "Yes";
        public const string NoButton = "No";
        public const string CalculatorTitle = "Calculator";
        public const string BookmarkButton = "Bookmark";
        public const string BookmarksLabel = "Bookmarks";
        public const string ReportErrorButton = "Report Error";
        public const string ShareButton = "Share";
        public const string LogOutButton = "Log Out";
        public const string ResultLabel = "Result";
        public const string CorrectionLabel = "Correction";
        public const string DetailLabel = "Detail";
        public const string TheoryLabel = "Theory";
        public const string NotAutoGradedMessage = "Question Cannot Be Graded Automatically";
        public const string ProvideFinalAnswerPrompt = "Provide Final Answer";
        public const string ProvideYourAnswerPrompt = "Provide Your Answer";
        public const string AttemptedLabel = "Attempted";
        public const string ProvideAnswerPrompt = "Provide Answer";
        public const string ModeLabel = "Mode";
        public const string TotalTimeLabel = "Total Time";
        public const string OptionsLabel = "Options";
        public const string ShuffleLabel = "Shuffle";
        public const string QuestionsLabel = "Questions";
        public const string OptionsHeading = "Options";
        public const string InstructionsLabel = "Instructions";
        public const string ClickToViewButton = "Click To View";
        public const string NineKeysTitle = "The Nine Keys";
        public const string UsersKey = "users";
        public const string RequirementLabel = "Requirement";
        public const string UtmeSubjectsLabel = "UTME Subjects";
        public const string OLevelRequirementLabel = "O-Level Requirement";
        public const string DirectEntryRequirementLabel = "Direct Entry Requirement";
        public const string RequirementForStudyingFormat = "Requirement For Studying %s";
        public const string SchoolInfoTitle = "School Info";
        public const string WebsiteLabel = "Website";
        public const string ActivationRequiredRequirementMessage = "You need to activate this app to view requirement.";
        /// <summary>
        /// This is HTML for a web view, not plain text. The escaped \" quotes wrap the font name
        /// inside a single-quoted style attribute.
        /// </summary>
        public const string ActivationRequiredCombinationHtml = "<div style='padding:100px 20px 20px 20px;width:100%;height:100%;font-family:\"Segoe UI\";font-size:20px;font-weight:bold;text-align:center;'>You need to activate this app before you can view the UTME subject combination, requirements and competitiveness.</div>";
        public const string SelectCourseTitle = "Select A Course";
        public const string FindSchoolsButton = "Find Schools";
        public const string RecommendCoursesButtonText = "Recommend\nCourses";
        public const string RecommendCoursesTitle = "Recommend Courses";
        public const string CatchmentAreaLabel = "Catchment Area";
        public const string AbbreviationLabel = "Abbreviation";
        public const string SelectInstitutionCategoryPrompt = "Please Select An Institution Category";
        public const string CourseNotInListMessage = "Unable to find the selected course. Please ensure it is in the drop-down list.";
        /// <summary>
        /// {0} and {1} are both required. SchoolRankingFormat takes the same pair in the same
        /// order.
        /// </summary>
        public const string SchoolOfferingFormat = "Below is a school offering {0}. Total number of applicants: {1}";
        public const string SchoolRankingFormat = "Below is a list of schools offering {0} ranked by their competitiveness. Total number of applicants: {1}";
        public const string UniversitiesLabel = "Universities";
        public const string PolytechnicsLabel = "Polytechnics";
        public const string CollegesOfEducationLabel = "Colleges of Education";
        public const string InnovationInstitutesLabel = "Innovation and Entrepreneurship Institutes";
        public const string SelectInstitutionCategoryPlaceholder = "- Select Institution Category -";
        public const string ChangeDifficultyLockedMessage = "You cannot change Difficulty Level or Mode\n until you activate this app.";
        public const string DifficultyLevelLabel = "Difficulty Level";
        public const string QuestionModeLabel = "Question Mode";
        public const string InitialSpeedLabel = "Initial Speed";
        public const string SpeedLabel = "Speed";
        public const string ScoreLabel = "Score";
        public const string HighScoreLabel = "High Score";
        public const string PlayButton = "Play";
        public const string QuitButton = "Quit";
        public const string TrolleyGameInstruction = "Click the right answer on your trolley before you get hit by the road spike.";
        /// <summary>
        /// This takes two arguments, {0} for the locked map and {1} for the one available.
        /// </summary>
        public const string MapGameLockedMessage = "You have not unlocked {0} map game because you have not activated this app. \nYou only have access to {1} map game. \n\nActivating this app is very easy and cheap. You can activate it right away.";
        public const string AudienceVoteLifeline = "Audience's Vote";
        public const string FriendResponseLifeline = "Your Friend's Response";
        public const string WalkAwayButton = "Walk Away";
        /// <summary>
        /// {0} is the only argument.
        /// </summary>
        public const string WalkAwayConfirmFormat = "Do you want to walk away with {0}?";
        public const string ContinuePlayButton = "Continue Play";
        public const string NoCashWalkAwayMessage = "You do not have any cash to walk away with.";
        public const string ReplayButton = "Replay";
        public const string YouWonLabel = "You won";
        public const string GuaranteedLabel = "Guaranteed";
        /// <summary>
        /// This is a font family name. It has to match the installed family name exactly to be
        /// used.
        /// </summary>
        public const string PapyrusFontName = "Papyrus";
        public const string FiftyFiftyLifeline = "50:50";
        public const string HighPrizeLabel = "High Prize";
        public const string PrizeLabel = "Prize";
        public const string LevelLockedMessage = "Sorry to inform you that you cannot go behond this level until you activate. \n\nActivation is quick and easy. You can do that right away.";
        public const string LogOutExamConfirmation = "Do you really want to log out of the exam interface?";
        public const string HomeButton = "Home";
        /// <summary>
        /// The bracketed tokens are literal text that the caller replaces. The matching is
        /// case-sensitive.
        /// </summary>
        public const string PriceSmsTemplate = "PRICE * [ProductShortName] * [Quantity]";
        public const string QuantityPlaceholder = "[QUANTITY]";
        public const string InvalidQuantityMessage = "You provided an invalid quantity.";
        public const string PriceListKey = "price_list";
        public const string QuantityKey = "quantity";
        /// <summary>
        /// This mixes a literal "[SMSParserNumber]" token with a {0} format argument. Both have to
        /// be filled: one by Replace, the other by string.Format.
        /// </summary>
        public const string PriceTextInstruction = "You can get the price on your phone by sending the text message below to [SMSParserNumber]: \r\n\r\n{0}";
        public const string AboutButton = "About";
        public const string RegistrationTitle = "Registration";
        public const string AboutKey = "about";
        public const string PrizeKey = "prize";
        public const string SubjectsKey = "subjects";
        public const string ComSubjectsKey = "com_subjects";
        public const string NoSubjectsKey = "no_subjects";
        public const string NoCompetitionKey = "no_competition";
        public const string CompetitionKey = "competition";
        public const string TimelineKey = "timeline";
        /// <summary>
        /// Split(',') gives four network names. There is no space after each comma, so items match
        /// without trimming.
        /// </summary>
        public const string PhoneNetworkOptions = "MTN,GLO,AIRTEL,9MOBILE";
        public const string PhoneNetworkLabel = "Phone Number Network";
        public const string GenderLabel = "Gender";
        /// <summary>
        /// Split(',') gives two items, "MALE" then "FEMALE".
        /// </summary>
        public const string GenderOptions = "MALE,FEMALE";
        public const string SubjectCombinationLabel = "Subject Combination";
        public const string AlreadySelectedFormat = "{0} Already Selected";
        public const string CorrectionNotCompetedMessage = "You cannot view correction because you did not compete in this round.";
        public const string InvalidGenderMessage = "You provided an invalid gender.";
        public const string InvalidNetworkMessage = "You provided an invalid phone network.";
        public const string IncompleteCombinationMessage = "Your subject combination is incomplete.";
        public const string PhoneKey = "phone";
        public const string NameKey = "name";
        public const string NetworkKey = "network";
        public const string StateKey = "state";
        public const string GenderKey = "gender";
        public const string SubjectKey = "subject";
        public const string QuestionsKey = "questions";
        public const string DateKey = "date";
        public const string SavedSuccessfullyMessage = "Successfully Saved";
        public const string RoundLabel = "Round";
        public const string DateLabel = "Date";
        public const string TimeLabel = "Time";
        public const string CompeteButton = "Compete";
        public const string CompeteInFormat = "Compete in {0} ";
        public const string CompeteNowButton = "Compete Now";
        public const string StatusLabel = "Status";
        public const string PendingStatus = "Pending";
        public const string EndedStatus = "Ended";
        public const string OngoingStatus = "On Going";
        public const string TimeLeftLabel = "Time Left";
        public const string DurationKey = "duration";
        public const string DataKey = "data";
        public const string RoundKey = "round";
        public const string ResendButton = "Resend";
        public const string RetryButton = "Retry";
        public const string ProcessingInProgressMessage = "Processing in progress...";
        public const string NotRegisteredMessage = "You have not registered for the competition.";
        public const string NotRegisteredLabel = "Not Registered";
        public const string RegisterButton = "Register";
        public const string YourRankLabel = "Your Rank";
        public const string DownloadButton = "Download";
        public const string BoardDataKey = "board_data";
        public const string RankDataKey = "rank_data";
        public const string DownloadInProgressMessage = "Download in progress. Please wait.";
        public const string RefreshButton = "Refresh";
        public const string UnexpectedErrorMessage = "An unexpected error occurred. Please try again.";
        public const string IncompleteProfileMessage = "You have not completed your profile. \n\nWould you like to fill it now?";
        public const string ChatWithClaraButton = "Chat with Clara";
        public const string ClaraTitle = "Clara";
        public const string PifKey = @"pif";
        public const string PrcvKey = @"prcv";
        public const string SecuredPaymentDescription = "Secured and Automated Online Payment with USSD, Card, Transfer or Internet Banking ";
        public const string TrackPerformanceFeature = "Track your performance";
        public const string AccessBookmarksFeature = "Access bookmarked questions";
        public const string KnowRankFeature = "Know your rank with respect to other users";
        public const string VaUsKey = @"va_us";
        public const string NoSearchResultsMessage = "No question has the search terms provided. Change the mode or question and try again.";
        public const string ProvideQuestionPrompt = "Provide a question";
        public const string WhatIsActivationKeyTitle = "What's Activation Key?";
        public const string ActivationKeyExplanation = "Activation key is a 12-character code that unlocks all the features in this app. Your activation key is your license to use this app without restriction. \r\n\r\nNote that an activation key is unique for each device. This means if you need to activate two devices you will need to purchase two activation keys. You can buy an activation key if you do not have one.";
        public const string BuyButton = "Buy";
        public const string WhatIsPinTitle = "What's PIN?";
        /// <summary>
        /// This states a 10-character PIN. Keep it consistent with the length passed into
        /// EnterPinFormat and InvalidPinMessage.
        /// </summary>
        public const string PinExplanation = "A PIN is a 10-character code that is typically purchased from a sales outlet. PINs are sold by sales outlets in form of scratch cards or paper cards. Your PIN is meant to be used to generate an activation key. \r\n\r\nYou will need to send your PIN, Product Key, and Phone Number to us before we can generate your activation key. If you choose to send those details via internet, you will get a response automatically. If your device cannot be connected to the internet, send your details via text message; you will also get an automated response. A PIN can be used once.";
        public const string HowItWorksTitle = "How does it work?";
        public const string OnlinePaymentExplanation = "You are about to pay online for an activation key; so your device must be connected to the internet. \r\n\r\nYour email address is needed to start the transaction. Enter a discount code if you have one, otherwise leave it empty. Once your details are recorded on our server, you will be redirected to a browser to complete the payment. \r\n\r\nYou will be given various payment options such as pay with card, pay with bank account, pay with USSD and more. Once your payment is successful, this app will instantly activate itself and you will receive an email message containing your activation key. The entire payment process is fast, easy, secure and automated.\r\n\r\nIf you wish to transfer to our bank account or deposit in bank, click on the 'Transfer / Bank Deposit' menu on the left.";
        public const string WhatIsDepositorNameTitle = "What's Depositor Name?";
        public const string DepositorNameExplanation = "Your Depositor's Name depends on your payment method. Stating your depositor's name correctly will make it easier for us to identify your payment and reply you very quickly. \r\n\r\nIf you paid with USSD transfer, or with your bank mobile app, your depositor's name is your bank account name. \r\n\r\nIf you made a cash transfer on ATM machine, your depositor's name is the ATM Location (state and city/town where it is located). \r\n\r\nIf you deposited cash in a physical bank, your depositor's name is the name you stated in the bank deposit slip. \r\n\r\nIf you paid through PAGA, ask the agent to tell you the name that will appear in the alert we will receive. The depositor's name could be the agent account name or the name you filled in the form given by the agent.\r\n\r\nNOTE\r\nIf you did not receive an activation key after 30 minutes, send your debit alert to us via text message or WhatsApp. Kindly remove you account balance from the alert before sending it to us. Thank you.";
        public const string BankDepositTitle = "Bank Deposit or Transfer";
        /// <summary>
        /// This is HTML meant to be shown in a browser-style control.
        /// </summary>
        public const string ActivationRequiredQuestionsHtml = "<div style='background:#ff6600;padding:10px;margin:20px;color:white;font-size:18px;font-family:calibre;'>Please activate this app to view questions</div>";
        public const string CareerGuideTitle = "Career Guide";
        /// <summary>
        /// {0} is the only argument.
        /// </summary>
        public const string UninstallConfirmation = "You are about to uninstall {0}. Do want to remove all data including practice history, activation key and bookmarks? If you click Keep Data, the application will be uninstalled but your data will remain.";
        public const string UninstallButton = "Uninstall";
        public const string KeepDataButton = "Keep Data";
        public const string RemoveDataButton = "Remove Data";
        public const string UninstallKey = @"uninst";
        public const string LowHardwareKey = @"lowhdw";
        public const string ClearDataConfirmation = "You are about to clear all your data including practice history, activation key and bookmark history. Do you want to go ahead to clear data?";
        public const string ClearDataButton = "Clear Data";
        public const string DelaUptKey = @"_delaupt_";
        public const string NigeriaLabel = "Nigeria";
        public const string GhanaLabel = "Ghana";
        public const string CountryLabel = "Country";
        /// <summary>
        /// This has the same value as NairaSymbol but is a separate constant.
        /// </summary>
        public const string NairaCurrencySymbol = "₦";
        public const string CediSymbol = "GH₵";
        public const string UtmeLabel = "UTME";
        public const string SsceLabel = "SSCE";
        public const string JsceLabel = "JSCE";
        public const string NceeLabel = "NCEE";
        public const string NoServerResponseMessage = "No response from our server. Please try again.";
        public const string InvalidServerResponseMessage = "Invalid response from our server. Please try again.";
        public const string ServerConnectionErrorMessage = "Unable to connect to our server.";
        public const string DeleteRecordButton = "Delete Record";
        public const string EmptyExamRecordMessage = "Exam record is empty!\n";
        public const string DeleteRecordChoicePrompt = "Do you want to delete all record or the current record?";
        public const string DiscountCodeLabel = "Discount Code (Optional)";
        public const string AggregateLabel = "Aggregate";
        public const string ChallengeLabel = "Challenge";
        public const string NoResultMessage = "No result is available.";
        public const string ClearScoreboardConfirmation = "You are about to delete all downloaded scoreboard and re-download new data. Do you want to continue?";
        public const string CheckUpdateButton = "Check Update";
        public const string UpdateAvailableMessage = "There is new update at the moment";
        public const string UpToDateMessage = "The current version of this application is up to date";
        /// <summary>
        /// This takes four arguments. {2} and {3} are printed side by side with no space between
        /// them, so a size and its unit join up, for example "12" and "MB" become "12MB".
        /// </summary>
        public const string UpdateAvailableFormat = "A new update is available for this current version.\n\nCurrent Version: {0}\nUpdate Version: {1}\nDownload Size: {2}{3}\n\nDo you want to download update now?";
        public const string DownloadCompletedMessage = "Download completed. \nUpdate the application now.";
        public const string AppUpdateTitle = "App Update";
        public const string UpdateButton = "Update";
        public const string LearnDifferentlyTitle = "Learn Differently";
        public const string IncompleteSignUpMessage = "You have not completed the sign up form.";
        public const string UserProfileLabel = "User Profile";
        public const string ResultHistoryLabel = "Result History";
        public const string LikeUsButton = "Like Us";
        public const string FeedbackButton = "Feedback";
        public const string DeleteNotificationsConfirmation = "All notifications will be deleted.\nDo you want to proceed?";
        public const string DeleteNotificationsButton = "Delete Notifications";
        public const string NoNotificationsMessage = "No notification at the moment";
        public const string ConnectForUpdatesMessage = "Connect to the internet to check for latest information.";
        public const string ProvideInfoPrompt = "Provide Info";
        public const string CorrectButton = "Correct";
        public const string SkipButton = "Skip";
        public const string CourseRecommendationDescription = "Discover courses you qualify for using factors such as your O-Level results, UTME subject preferences, state of origin, and other preferences.";
        public const string ClassroomLabel = "Classroom";
        public const string SaveFileButton = "Save File";
        public const string AddUserButton = "Add User";
        public const string AddButton = "Add";
        public const string ClearConversationsConfirmation = "You are about to clear all conversations in the current thread. This action will delete current conversations. Do you want to go ahead?";
        public const string DeleteConversationsButton = "Delete Conversations";
        /// <summary>
        /// &lt;br&gt; only gives line breaks when the text is shown as HTML. In a plain text
        /// control it appears as literal text.
        /// </summary>
        public const string LowScoreTutorMessage = "I'm here to support your learning journey, but currently, your score falls below the passing mark. Don't worry, though! Our tutoring sessions will resume once you've given the quiz another shot. 🌟<br><br>Stay determined and give it your best shot in the next attempt.Your dedication will surely pay off! Good luck! 🍀📚";
        public const string ProgressLabel = "Progress";
        public const string TutorLabel = "Tutor";
        public const string SubjectLabel = "Subject";
        public const string SetSubjectButton = "Set Subject";
        public const string CompletionLevelLabel = "Completion Level";
        public const string CompletionLevelDescription = "Average completion level of all class materials.";
        public const string ElapsedTimeDescription = "Total elapsed time while this class is opened. This time includes inactive period.";
        public const string ActiveTimeDescription = "Time spent actively interacting with class materials.";
        public const string TimeSpentLabel = "Time Spent";
        public const string ActiveTimeSpentLabel = "Active Time Spent";
        public const string CompletedFilesLabel = "Completed Files";
        public const string CompletedFilesDescription = "Total number of files marked completed.";
        public const string CompletedTestsLabel = "Completed Tests";
        public const string CompletedTestsDescription = "Total number of tests marked completed.";
        public const string FirstAttemptScoreLabel = "First Attempt Score";
        public const string FirstAttemptScoreDescription = "Sum of all first attempt scores. Unattempted test is taken as 0.";
        public const string BestAttemptScoreLabel = "Best Attempt Score";
        public const string BestAttemptScoreDescription = "Sum of all best attempt scores. Unattempted test is taken as 0.";
        public const string PageViewCountLabel = "Page View Count";
        public const string PageViewCountDescription = "Total number of document/pdf/flashcard pages viewed.";
        public const string WatchTimeLabel = "Watch Time";
        public const string WatchTimeDescription = "Total time spent watching video or audio materials.";
        public const string StudyMaterialLockedMessage = "This study material is currently locked. To access it, you will need an activation key. Please proceed with activation to unlock and explore this educational content.";
        public const string TestLockedMessage = "This test is currently locked. An activation key is required to access it. Please initiate the activation process now to unlock this test.";
        public const string SupportUnavailableMessage = "I’m unable to offer any support until this application is activated.";
        public const string IncorrectVerificationCodeMessage = "You provided incorrect verification code. Please try again.";
        public const string AccountVerifiedMessage = "Your account has been successfully verified.";
        public const string ResetCodeConfirmation = "You are about to reset the code of your account. By resetting your code, any other device using your email account will be disconnected and required to re-verify.";
        public const string NoTopicMessage = "This subject has no topic.";
        public const string StartTestButton = "Start Test";
        public const string InvalidTestDataMessage = "Oops! The test data is invalid. Please report this error to customer support team.";
        public const string FromPageOneOption = "From Page One";
        public const string FromCurrentPageOption = "From Current Page";
        public const string ListenButton = "Listen";
        public const string StopListenButton = "Stop Listen";
        public const string SetButton = "Set";
        public const string TopicLabel = "Topic";
        public const string SearchLectureNotesButton = "Search Lecture Notes";
        public const string AiTutorTitle = "AI Tutor";
        public const string ScienceNoteTitle = "Science Note";
        public const string AiTutoringLockedMessage = "AI Tutoring is not allowed until after submission.";
        public const string UploadFileButton = "Upload File";
        public const string InvalidImageMessage = "You uploaded an invalid image file.";
        public const string MissingComponentTitle = "Missing System Component";
        public const string MissingWebViewMessage = "Microsoft WebView component is missing on your device. This missing component is responsible for displaying questions with complex format, complex equations, AI Tutor responses and many more information. It is a critical component to have to fully enjoy this application.\n\nDownload it now if you have access to the internet or contact the customer care via WhatsApp ([SupportPhoneNumber]) to get further support.";
        public const string LowGradeHardwareTitle = "Low Grade Hardware";
        public const string LowGradeHardwareMessage = "Your PC hardware is of lower grade and as a result can not display this feature.";
        public const string CreateStudyPlanButton = "Create Study Plan";
        public const string StudyPlanTitle = "Study Plan";
        public const string NoStudyPlanMessage = "You haven't created a study plan yet! A study plan helps you stay organized and focused. With the Study Planner, you can:\n\n- Select your subject combination.\n- Set your study duration.\n- Get a personalized timetable with daily topics to study.\n\nThis plan ensures you know how many hours to dedicate to cover the syllabus effectively. Take control of your preparation — create your study plan now!";
        public const string TakeTestButton = "Take Test";
        public const string TestSettingsIgnoredMessage = "Your test settings will be ignored and you will be limited to a single year irrespective of your settings because you have not activated the app. You can either continue or activate the app now to unlock all its features.";
        public const string PurchaseActivationKeyButton = "Purchase Activation Key";
        public const string AcknowledgePurchaseTitle = "Acknowledge Purchase";
        public const string PurchaseFailedMessage = "Purchase of activation key failed. You can contact our support team if you need assistance.\n\nContact: [SupportPhoneNumber]";
        public const string AcknowledgePaymentErrorMessage = "An error occurred while trying to acknowledge your payment. Please try again.";
        public const string InvalidStoreKeyMessage = "The activation key is invalid. Please contact customer service";
        public const string BuyFromAppStoreButton = "Buy From App Store";
        public const string PurchaseTokenLabel = "Purchase Token";
        public const string PurchaseTokenFailedMessage = "Purchase of token failed. You can contact our support team if you need assistance.\n\nContact: [SupportPhoneNumber]";
        public const string DeleteProfileConfirmation = "You are about to delete your profile account. This action will remove your profile details from our server and your device. \n\nDo you want to go ahead?";
        public const string DeleteUserProfileTitle = "Delete User Profile";
        public const string GameLockedMessage = "You cannot play this game until you activate. Only games under Africa are available without activation.";
        public const string GeneratedByFormat = "Generated By [ProductName]. You can download this app at [DownloadLink].";
        public const string FilterByUsernameOption = "Filter By Username";
        public const string FilterByDateOption = "Filter By Date";
        public const string FilterByExamTypeOption = "Filter By Exam Type";
        public const string CustomFilterOption = "Custom Filter";
        public const string FilterButton = "Filter";
        public const string ExportResultButton = "Export Result";
        public const string AiToolLockedMessage = "AI Tool is only available to users who have purchased an activation key for this app.";
        public const string UploadUserDataButton = "Upload User Data";
        public const string UploadToGuardianButton = "Upload Results To Guardian Portal";
        public const string ResultNotFoundMessage = "Result not found";
        public const string CheckingNotificationsMessage = "Checking for new notifications";
        public const string VisitGuardianPortalButton = "Visit Guardian Portal";
        public const string GuardianPortalUnavailableMessage = "The guardian portal is not available yet in the current\u00A0version.";
        public const string UrlUnavailableMessage = "The url is not available.";
        /// <summary>
        /// The non-breaking space keeps this button caption on one line.
        /// </summary>
        public const string VisitPageButton = "Visit\u00A0Page";

        // These constants represent text in the application interface which are dynamic
        public static string ProviderHeading = StringTable.GetProviderHeading();
        /// <summary>
        /// Static field initializers run once, in the order written, the first time a static member
        /// of this class is read. The value is fixed at that moment, so a later change to
        /// AppState.ProductShortName is not reflected here. A null short name adds nothing, because
        /// string concatenation treats null as empty. If any of these four calls throws, the class
        /// fails with a TypeInitializationException, and every static field here becomes unreadable
        /// for the rest of the process.
        /// </summary>
        public static string ProviderTextWithSuffix = StringTable.GetProviderText() + AppState.ProductShortName;
        public static string ProviderFooter = StringTable.GetProviderFooter();
        public static string ProviderLabel = StringTable.GetProviderLabel();
    }
}
