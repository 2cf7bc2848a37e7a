/*
 * Serves the program's resources as static, expression-bodied properties. Texts are fixed strings,
 * each image property builds a new 1x1 Bitmap, and each sound property calls Silence to get a new
 * in-memory WAV stream. Because a body runs on every read, nothing is cached: two reads of an
 * image or a sound give two separate objects, each owned and disposed by its reader. The two HTML
 * pages share the Page constant, and the tutor's function list is the Functions constant. Several
 * texts serve as dictionary keys, as the backend's Field lookups show, so their exact values
 * matter.
 */
using System.Drawing;
using System.IO;
using System.Text;

namespace ZenteVia.Properties
{
    /// <summary>
    /// The program's resources. The art is not part of this source: each image is a blank 1x1
    /// bitmap, each sound a silent WAV and the paper logo (Img) empty. Texts are in their
    /// plainest working form: a text the code shows or joins into markup is its own name (Empty
    /// is empty, SLASH a slash, CCCCCC the colour, QZ_PREM lower-case as the paths it is sought
    /// in); a format has one placeholder per argument, and a template holds the placeholders
    /// that its callers replace; data that the code parses is the smallest value it accepts (an
    /// empty list, map, table or XML root, one country, and the one currency entry that price
    /// lookups fall back to), but for the course finder's faculties, those of the find data's
    /// courses.
    /// </summary>
    internal class Resources
    {
        /// <summary>
        /// This is a minimal HTML5 page with a UTF-8 charset declaration and an empty body. Both
        /// ai_chat_html and latex_note_html return it, so the two give the same text. Being a
        /// const, it is compiled into each place that uses it.
        /// </summary>
        private const string Page = "<!DOCTYPE html><html><head><meta charset=\"utf-8\"></head><body></body></html>";

        /// <summary>
        /// The tutor's functions as AiChat.ChatMessage reads them: each of the program's
        /// BaseAIFunction classes under the name InstantiateFromString finds it by, with the
        /// parameters it reads (those it requires listed); a description is a string-table token
        /// (the function's busy message, the parameter's key).
        /// </summary>
        private const string Functions = @"[
            {""stx"": ""ContentInfo"", ""uln"": ""xke"", ""ulo"": {""ulp"": ""ulm"", ""ulr"": {""uin"": {""uln"": ""uin""}}}},
            {""stx"": ""PastQuestion"", ""uln"": ""xkl"", ""ulo"": {""ulp"": ""ulm"", ""ulr"": {""wra"": {""uln"": ""wra""}, ""umv"": {""uln"": ""umv""}, ""umw"": {""uln"": ""umw""}, ""xkf"": {""uln"": ""xkf""}}, ""ulq"": [""umv"", ""umw"", ""xkf""]}},
            {""stx"": ""PracticeInfo"", ""uln"": ""xkr"", ""ulo"": {""ulp"": ""ulm"", ""ulr"": {""use"": {""uln"": ""use""}, ""umv"": {""uln"": ""umv""}}, ""ulq"": [""use""]}},
            {""stx"": ""PracticeResult"", ""uln"": ""xku"", ""ulo"": {""ulp"": ""ulm"", ""ulr"": {""use"": {""uln"": ""use""}, ""umv"": {""uln"": ""umv""}, ""xks"": {""uln"": ""xks""}, ""xkt"": {""uln"": ""xkt""}}, ""ulq"": [""use""]}},
            {""stx"": ""PracticeTopicAnalysis"", ""uln"": ""vet"", ""ulo"": {""ulp"": ""ulm"", ""ulr"": {""use"": {""uln"": ""use""}, ""umv"": {""uln"": ""umv""}, ""uin"": {""uln"": ""uin""}}, ""ulq"": [""use"", ""umv"", ""uin""]}},
            {""stx"": ""PracticedSeason"", ""uln"": ""xkp"", ""ulo"": {""ulp"": ""ulm"", ""ulr"": {""use"": {""uln"": ""use""}, ""umv"": {""uln"": ""umv""}}, ""ulq"": [""use"", ""umv""]}},
            {""stx"": ""SearchQuestion"", ""uln"": ""xla"", ""ulo"": {""ulp"": ""ulm"", ""ulr"": {""umv"": {""uln"": ""umv""}, ""xkx"": {""uln"": ""xkx""}, ""xky"": {""uln"": ""xky""}}, ""ulq"": [""umv"", ""xkx""]}},
            {""stx"": ""TakeTest"", ""uln"": ""xli"", ""ulo"": {""ulp"": ""ulm"", ""ulr"": {""use"": {""uln"": ""use""}, ""uin"": {""uln"": ""uin""}, ""wra"": {""uln"": ""wra""}, ""umq"": {""uln"": ""umq""}, ""tjx"": {""uln"": ""tjx"", ""ulr"": {""umv"": {""uln"": ""umv""}, ""wqz"": {""uln"": ""wqz""}, ""xlc"": {""uln"": ""xlc""}, ""xld"": {""uln"": ""xld""}}}}, ""ulq"": [""use"", ""uin"", ""wra"", ""umq"", ""tjx""]}}
        ]";

        /// <summary>
        /// A WAV holding one silent 8-bit mono sample at 8 kHz.
        /// </summary>
        private static Stream Silence()
        {
            // The MemoryStream is not disposed here. It is returned to the caller, who owns it
            // from then on.
            MemoryStream stream = new MemoryStream();
            // leaveOpen is true so that disposing the writer at the end of the using block leaves
            // the MemoryStream open. Without it, the returned stream would already be closed and
            // any read would throw ObjectDisposedException.
            using (BinaryWriter writer = new BinaryWriter(stream, Encoding.ASCII, true))
            {
                // Chunk ids are written as raw byte arrays because BinaryWriter.Write(string)
                // would put a length prefix before the text and break the header.
                writer.Write(Encoding.ASCII.GetBytes("RIFF"));
                // The RIFF size counts every byte after this field: 4 for "WAVE", 8 + 16 for the
                // fmt chunk and 8 + 1 for the data chunk, which is 37. The whole stream is
                // therefore 45 bytes. BinaryWriter writes ints little-endian, as RIFF requires.
                writer.Write(37);
                // The "WAVE" form type and the "fmt " chunk id go out in one write. The trailing
                // space is part of the four-byte id.
                writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
                // The fmt body is 16 bytes, the PCM layout of the six fields that follow
                // (2+2+4+4+2+2).
                writer.Write(16);
                // Format tag 1 means uncompressed PCM.
                writer.Write((short)1);
                // One channel (mono).
                writer.Write((short)1);
                // Sample rate of 8000 Hz.
                writer.Write(8000);
                // Byte rate = sample rate × block align = 8000 × 1 = 8000. It must be recomputed
                // if the rate, channel count or bit depth changes.
                writer.Write(8000);
                // Block align = channels × bits / 8 = 1 × 8 / 8 = 1 byte for each sample frame.
                writer.Write((short)1);
                // Each sample is 8 bits, and 8-bit PCM samples are unsigned.
                writer.Write((short)8);
                writer.Write(Encoding.ASCII.GetBytes("data"));
                // The data chunk holds one byte, the single sample below. If samples are added,
                // this size and the RIFF size must grow together.
                writer.Write(1);
                // 128 is the midpoint of unsigned 8-bit PCM, which is the zero level, so this one
                // sample is silent; 0 would be full negative amplitude.
                writer.Write((byte)128);
            }
            // The stream is rewound so that a reader starts at "RIFF" rather than at the end,
            // where the writes left the position.
            stream.Position = 0;
            return stream;
        }

        internal static string Black => "Black";
        /// <summary>
        /// Includes the leading '#', so a caller joins it as it is rather than adding one.
        /// </summary>
        internal static string CCCCCC => "#CCCCCC";
        /// <summary>
        /// Country, Email, Name, School, State and Username are the key texts of a user's field
        /// map. The backend's Field reads a user's values by them, so changing a value here changes
        /// which entry those lookups find.
        /// </summary>
        internal static string Country => "Country";
        internal static string Email => "Email";
        internal static string Empty => "";
        internal static string Ghana => "Ghana";
        /// <summary>
        /// Has two placeholders. If this is filled with string.Format, it needs at least two
        /// arguments, because an index with no argument throws FormatException.
        /// </summary>
        internal static string HU_HV_MSG => "HU_HV_MSG {0} {1}";
        internal static string HW_OPEN => "HW_OPEN";
        /// <summary>
        /// This text and HY_OPEN both end with the text of HW_OPEN, so a search or Replace for
        /// HW_OPEN run on them also hits that part.
        /// </summary>
        internal static string HX_OPEN => "HX_OPEN HW_OPEN";
        internal static string HY_OPEN => "HY_OPEN HW_OPEN";
        /// <summary>
        /// Has three placeholders, {0} to {2}.
        /// </summary>
        internal static string HZ_HU_HV_MSG => "HZ_HU_HV_MSG {0} {1} {2}";
        internal static string IA_HU_HV_MSG => "IA_HU_HV_MSG {0} {1}";
        /// <summary>
        /// Has three placeholders, like HZ_HU_HV_MSG; IC_HW_MSG below has two.
        /// </summary>
        internal static string IB_HW_MSG => "IB_HW_MSG {0} {1} {2}";
        internal static string IC_HW_MSG => "IC_HW_MSG {0} {1}";
        internal static string ImA_OPTION_DIV => "ImA_OPTION_DIV";
        internal static string ImB_OPTION_DIV => "ImB_OPTION_DIV";
        internal static string ImF_PAPER_LOGO => "ImF_PAPER_LOGO";
        internal static string ImG_ENCODED_TEXT => "ImG_ENCODED_TEXT";
        internal static string ImH_PAPER_CONTENT => "ImH_PAPER_CONTENT";
        internal static string ImI_VERIFICATION_FOOTER => "ImI_VERIFICATION_FOOTER";
        internal static string ImK_OPTION_ITEM => "ImK_OPTION_ITEM";
        internal static string ImL_OPTION_ITEM => "ImL_OPTION_ITEM";
        internal static string ImV_QUESTION_DIV_STARTER => "ImV_QUESTION_DIV_STARTER";
        /// <summary>
        /// Has three placeholders, while ImV_QUESTION_DIV_STARTER above has none, so a caller must
        /// pick the variant that matches its argument count.
        /// </summary>
        internal static string ImW_QUESTION_DIV_STARTER => "ImW_QUESTION_DIV_STARTER {0} {1} {2}";
        /// <summary>
        /// Has six placeholders, {0} to {5}.
        /// </summary>
        internal static string ImX_QUESTION_DIV_STARTER => "ImX_QUESTION_DIV_STARTER {0} {1} {2} {3} {4} {5}";
        /// <summary>
        /// Has two placeholders; the other OPTION_DIV texts have none.
        /// </summary>
        internal static string ImY_OPTION_DIV => "ImY_OPTION_DIV {0} {1}";
        internal static string ImZ_OPTION_DIV => "ImZ_OPTION_DIV";
        internal static string Ima_OPTION_DIV => "Ima_OPTION_DIV";
        internal static string Imb_OPTION_DIV => "Imb_OPTION_DIV";
        internal static string Imc_OPTION_DIV => "Imc_OPTION_DIV";
        internal static string Imd_OPTION_DIV => "Imd_OPTION_DIV";
        internal static string Ime_OPTION_DIV => "Ime_OPTION_DIV";
        internal static string Imf_OPTION_DIV => "Imf_OPTION_DIV";
        internal static string Img => "";
        internal static string Img_OPTION_DIV => "Img_OPTION_DIV";
        internal static string Imh_OPTION_DIV => "Imh_OPTION_DIV";
        internal static string Imi_OPTION_DIV => "Imi_OPTION_DIV";
        internal static string Imj_OPTION_DIV => "Imj_OPTION_DIV";
        internal static string Name => "Name";
        internal static string Nigeria => "Nigeria";
        internal static string PAID_CONTENT => "PAID_CONTENT";
        internal static string Phone => "Phone";
        internal static string Photo => "Photo";
        internal static string QC_NOR => "QC_NOR";
        internal static string QI_BLOCK => "QI_BLOCK";
        internal static string QP_VOCAB_BROWSER => "QP_VOCAB_BROWSER";
        internal static string QQ_HEADING => "QQ_HEADING";
        internal static string QQ_SELECT_LANGUAGE => "QQ_SELECT_LANGUAGE";
        internal static string QR_SYMBOL => "QR_SYMBOL";
        internal static string QS_LEFT => "QS_LEFT";
        internal static string QS_TIME => "QS_TIME";
        /// <summary>
        /// Has ten placeholders, {0} to {9}, and each needs an argument under string.Format. A
        /// literal brace added here would have to be doubled.
        /// </summary>
        internal static string QT_DISPLAY_TIME => "QT_DISPLAY_TIME {0} {1} {2} {3} {4} {5} {6} {7} {8} {9}";
        internal static string QT_LEFT => "QT_LEFT";
        internal static string QT_SELECT_WORD => "QT_SELECT_WORD";
        internal static string QU_HTML_DOC_TAGS => "QU_HTML_DOC_TAGS";
        internal static string QU_LINE => "QU_LINE";
        internal static string QU_TD => "QU_TD";
        internal static string QV_MAIN_TABLE => "QV_MAIN_TABLE";
        internal static string QW_HTML_DOC_TAGS => "QW_HTML_DOC_TAGS";
        internal static string QW_MAIN_TABLE => "QW_MAIN_TABLE";
        internal static string QX_MAIN_TABLE => "QX_MAIN_TABLE";
        internal static string QY_MAIN_TABLE => "QY_MAIN_TABLE";
        internal static string QY_TEST_FOLDER => "QY_TEST_FOLDER";
        internal static string QZ_HEADING => "QZ_HEADING";
        internal static string QZ_MAIN_TABLE => "QZ_MAIN_TABLE";
        /// <summary>
        /// Keep the case exactly as it is, because ordinal comparisons such as string.Contains are
        /// case-sensitive.
        /// </summary>
        internal static string QZ_PREM => "qz_prem";
        internal static string Regno => "Regno";
        /// <summary>
        /// This is always '/', whatever Path.DirectorySeparatorChar is, so on Windows it differs
        /// from the platform separator.
        /// </summary>
        internal static string SLASH => "/";
        internal static string School => "School";
        internal static string State => "State";
        internal static string SubjectCombo => "SubjectCombo";
        internal static string TextDict => "";
        internal static string TextDict2 => "";
        internal static string TextDict3 => "";
        internal static string TextDict4 => "";
        internal static string Username => "Username";
        internal static string VocabularyKey => "VocabularyKey";
        internal static string WeirdChar => "";
        /// <summary>
        /// Every image property like this one builds a new Bitmap on each read, in the default
        /// 32-bit ARGB pixel format. A Bitmap holds a GDI+ handle, so code that reads one often,
        /// such as a paint handler, should keep a single instance and dispose it when done.
        /// </summary>
        internal static Bitmap abouticon => new Bitmap(1, 1);
        internal static Bitmap activateicon => new Bitmap(1, 1);
        internal static Bitmap add_user => new Bitmap(1, 1);
        internal static Bitmap ai => new Bitmap(1, 1);
        /// <summary>
        /// Returns Page, so this is the same text as latex_note_html.
        /// </summary>
        internal static string ai_chat_html => Page;
        /// <summary>
        /// The verbatim string keeps its line breaks and indentation, and each doubled quote stands
        /// for one quote. The value is a JSON array of eight objects, and the whitespace between
        /// its tokens is legal JSON.
        /// </summary>
        internal static string ai_functions_file => Functions;
        internal static Bitmap analytics => new Bitmap(1, 1);
        /// <summary>
        /// Every sound property like this one calls Silence on each read. Each caller gets its own
        /// 45-byte stream at position 0 and can read it to the end without affecting another
        /// caller, but a player that reads the same stream twice must rewind it first.
        /// </summary>
        internal static Stream applause => Silence();
        internal static Bitmap arrow_down => new Bitmap(1, 1);
        internal static Bitmap arrow_down1 => new Bitmap(1, 1);
        internal static Bitmap arrow_right => new Bitmap(1, 1);
        internal static Bitmap arrow_right1 => new Bitmap(1, 1);
        internal static Bitmap ascending_sorting => new Bitmap(1, 1);
        internal static Bitmap attach => new Bitmap(1, 1);
        internal static Bitmap attempted => new Bitmap(1, 1);
        internal static Bitmap audio_file => new Bitmap(1, 1);
        internal static Bitmap audio_icon_start => new Bitmap(1, 1);
        internal static Bitmap audio_icon_stop => new Bitmap(1, 1);
        internal static Bitmap back_menu => new Bitmap(1, 1);
        internal static Bitmap bank_transfer => new Bitmap(1, 1);
        internal static Bitmap blank_note => new Bitmap(1, 1);
        internal static Stream boo => Silence();
        internal static Bitmap bookmarkquestion => new Bitmap(1, 1);
        internal static Bitmap bot_black => new Bitmap(1, 1);
        internal static Bitmap buy => new Bitmap(1, 1);
        internal static Bitmap calculator => new Bitmap(1, 1);
        internal static Bitmap calendar => new Bitmap(1, 1);
        internal static Bitmap cancel => new Bitmap(1, 1);
        internal static Bitmap cards => new Bitmap(1, 1);
        internal static Bitmap category => new Bitmap(1, 1);
        /// <summary>
        /// This template holds the tokens ImF_PAPER_LOGO, ImH_PAPER_CONTENT and ImG_ENCODED_TEXT,
        /// whose texts equal the properties of those names, so replacing each property's value
        /// finds its token here; $Content is one more token. The base element makes relative links
        /// in the page resolve against its href.
        /// </summary>
        internal static string cbt_html_template => "<!DOCTYPE html><html><head><meta charset=\"utf-8\"><base href=\"https://ZenteViaCBT.com/\"><title>https://ZenteViaCBT.com/content</title></head><body>ImF_PAPER_LOGO ImH_PAPER_CONTENT https://ZenteViaCBT.com/$Content ImG_ENCODED_TEXT content/ZenteVia.exe.config</body></html>";
        /// <summary>
        /// This is the same page without the three Im tokens. Replacing those tokens leaves this
        /// text unchanged; only $Content and the config path are left to fill.
        /// </summary>
        internal static string cbt_html_webbrowser_template => "<!DOCTYPE html><html><head><meta charset=\"utf-8\"><base href=\"https://ZenteViaCBT.com/\"><title>https://ZenteViaCBT.com/content</title></head><body>https://ZenteViaCBT.com/$Content content/ZenteVia.exe.config</body></html>";
        internal static Bitmap celebrity => new Bitmap(1, 1);
        internal static Bitmap change => new Bitmap(1, 1);
        internal static Bitmap cheque => new Bitmap(1, 1);
        internal static Bitmap classroom => new Bitmap(1, 1);
        internal static Bitmap clear => new Bitmap(1, 1);
        internal static Bitmap close => new Bitmap(1, 1);
        internal static Bitmap compete => new Bitmap(1, 1);
        internal static Bitmap complete => new Bitmap(1, 1);
        internal static Bitmap computer => new Bitmap(1, 1);
        internal static Bitmap copy => new Bitmap(1, 1);
        internal static Bitmap correct => new Bitmap(1, 1);
        /// <summary>
        /// A JSON object that maps a two-letter code to a country name, with one entry.
        /// </summary>
        internal static string countries => "{\"US\":\"United States\"}";
        /// <summary>
        /// A JSON object of seven entries keyed by name. In each entry, the GetString131 and
        /// DescriptionKey fields hold the entry's own key, so a lookup of either field gives the
        /// key text back.
        /// </summary>
        internal static string course_choice_text => "{\"ResultsKey\":{\"GetString131\":\"ResultsKey\",\"DescriptionKey\":\"ResultsKey\"},\"SubjectsKey\":{\"GetString131\":\"SubjectsKey\",\"DescriptionKey\":\"SubjectsKey\"},\"FacultiesKey\":{\"GetString131\":\"FacultiesKey\",\"DescriptionKey\":\"FacultiesKey\"},\"DepartmentKindsKey\":{\"GetString131\":\"DepartmentKindsKey\",\"DescriptionKey\":\"DepartmentKindsKey\"},\"LocationLabel\":{\"GetString131\":\"LocationLabel\",\"DescriptionKey\":\"LocationLabel\"},\"HomeLocationKey\":{\"GetString131\":\"HomeLocationKey\",\"DescriptionKey\":\"HomeLocationKey\"},\"CutoffKey\":{\"GetString131\":\"CutoffKey\",\"DescriptionKey\":\"CutoffKey\"}}";
        internal static Bitmap create_new => new Bitmap(1, 1);
        internal static Bitmap credit_card => new Bitmap(1, 1);
        internal static Bitmap csv_file => new Bitmap(1, 1);
        internal static Bitmap cup => new Bitmap(1, 1);
        /// <summary>
        /// Keyed by the upper-case country name, not by the code used in countries. The rate is a
        /// JSON string, so it must be parsed as a number; a rate of 1 leaves an amount unchanged,
        /// for example 500 × 1 = 500.
        /// </summary>
        internal static string currency => "{\"UNITED STATES\":{\"currency\":\"USD\",\"rate\":\"1\"}}";
        internal static Bitmap current_page => new Bitmap(1, 1);
        internal static Bitmap delete_bin => new Bitmap(1, 1);
        internal static Bitmap delete_trash => new Bitmap(1, 1);
        internal static Bitmap descending_sorting => new Bitmap(1, 1);
        internal static Bitmap dictionary => new Bitmap(1, 1);
        internal static Bitmap direction => new Bitmap(1, 1);
        internal static Bitmap download => new Bitmap(1, 1);
        internal static Bitmap draw => new Bitmap(1, 1);
        internal static Bitmap edit_pen => new Bitmap(1, 1);
        internal static Bitmap edu8 => new Bitmap(1, 1);
        internal static Bitmap eraser => new Bitmap(1, 1);
        internal static Bitmap exiticon => new Bitmap(1, 1);
        internal static Bitmap expanded_node_img => new Bitmap(1, 1);
        internal static Bitmap explosion => new Bitmap(1, 1);
        internal static Stream explosion_sound => Silence();
        internal static Bitmap export => new Bitmap(1, 1);
        /// <summary>
        /// A JSON array of four faculty names in alphabetical order.
        /// </summary>
        internal static string faculties => "[\"Health Sciences\",\"Law\",\"Science\",\"Social Sciences\"]";
        internal static Bitmap file_file => new Bitmap(1, 1);
        internal static Bitmap filter => new Bitmap(1, 1);
        internal static Bitmap filter_edit => new Bitmap(1, 1);
        internal static Bitmap find => new Bitmap(1, 1);
        internal static Bitmap find_course => new Bitmap(1, 1);
        internal static Bitmap fireball => new Bitmap(1, 1);
        internal static Stream fireball_sound => Silence();
        internal static Stream game_over_explosion => Silence();
        internal static Bitmap game_over_fireball => new Bitmap(1, 1);
        internal static Bitmap games => new Bitmap(1, 1);
        internal static Bitmap graph => new Bitmap(1, 1);
        internal static Bitmap group => new Bitmap(1, 1);
        internal static Bitmap hide => new Bitmap(1, 1);
        internal static Bitmap home => new Bitmap(1, 1);
        internal static Bitmap html_file => new Bitmap(1, 1);
        internal static Bitmap ic_campaign => new Bitmap(1, 1);
        internal static Bitmap ic_chat => new Bitmap(1, 1);
        internal static Bitmap ic_download => new Bitmap(1, 1);
        internal static Bitmap ic_google_play_gray => new Bitmap(1, 1);
        internal static Bitmap ic_info => new Bitmap(1, 1);
        internal static Bitmap ic_leaderboard => new Bitmap(1, 1);
        internal static Bitmap ic_video => new Bitmap(1, 1);
        internal static Bitmap ic_whatsapp => new Bitmap(1, 1);
        internal static Bitmap image_file => new Bitmap(1, 1);
        internal static Bitmap import => new Bitmap(1, 1);
        internal static Bitmap insert => new Bitmap(1, 1);
        internal static Bitmap institution => new Bitmap(1, 1);
        internal static Bitmap key => new Bitmap(1, 1);
        internal static string latex_note_html => Page;
        internal static Bitmap literature => new Bitmap(1, 1);
        internal static Bitmap logout => new Bitmap(1, 1);
        internal static Bitmap math_icon => new Bitmap(1, 1);
        internal static Bitmap mathrush_background => new Bitmap(1, 1);
        internal static Bitmap menu => new Bitmap(1, 1);
        internal static Stream millionaire_audience => Silence();
        internal static Bitmap millionaire_background => new Bitmap(1, 1);
        internal static Stream millionaire_backtrack_2 => Silence();
        internal static Stream millionaire_backtrack_3 => Silence();
        internal static Stream millionaire_call_friend => Silence();
        internal static Stream millionaire_change_question => Silence();
        internal static Stream millionaire_fifty_fifty => Silence();
        internal static Stream millionaire_paused => Silence();
        internal static Stream millionaire_right_click => Silence();
        internal static Bitmap millionaire_walk => new Bitmap(1, 1);
        internal static Stream millionaire_win => Silence();
        internal static Stream millionaire_wrong => Silence();
        internal static Bitmap more_app => new Bitmap(1, 1);
        internal static Bitmap new_score => new Bitmap(1, 1);
        internal static Bitmap next_arrow => new Bitmap(1, 1);
        internal static Bitmap note => new Bitmap(1, 1);
        internal static Bitmap notification => new Bitmap(1, 1);
        internal static Bitmap number_hash => new Bitmap(1, 1);
        internal static Bitmap pdf_file => new Bitmap(1, 1);
        internal static Bitmap phone => new Bitmap(1, 1);
        internal static Bitmap phone_in_talk => new Bitmap(1, 1);
        internal static Bitmap physics_lab_logo => new Bitmap(1, 1);
        internal static Bitmap pin => new Bitmap(1, 1);
        internal static Bitmap pin_drop => new Bitmap(1, 1);
        internal static Bitmap plus => new Bitmap(1, 1);
        internal static Bitmap practice => new Bitmap(1, 1);
        internal static Bitmap previous_arrow => new Bitmap(1, 1);
        internal static Bitmap print => new Bitmap(1, 1);
        internal static Bitmap progress => new Bitmap(1, 1);
        internal static Bitmap questionnaire => new Bitmap(1, 1);
        internal static Bitmap recommend => new Bitmap(1, 1);
        internal static Bitmap remove => new Bitmap(1, 1);
        internal static Bitmap report => new Bitmap(1, 1);
        internal static Bitmap report_error => new Bitmap(1, 1);
        internal static Bitmap restart => new Bitmap(1, 1);
        internal static Bitmap result => new Bitmap(1, 1);
        internal static Bitmap school => new Bitmap(1, 1);
        internal static Bitmap search => new Bitmap(1, 1);
        internal static Bitmap selected_node_img => new Bitmap(1, 1);
        internal static Bitmap send => new Bitmap(1, 1);
        internal static Bitmap settings => new Bitmap(1, 1);
        internal static Bitmap share => new Bitmap(1, 1);
        internal static Bitmap show => new Bitmap(1, 1);
        internal static Bitmap slider => new Bitmap(1, 1);
        internal static Bitmap snip => new Bitmap(1, 1);
        internal static Bitmap sort2 => new Bitmap(1, 1);
        internal static Bitmap speech_icon => new Bitmap(1, 1);
        internal static Bitmap splash_educational => new Bitmap(1, 1);
        internal static Bitmap start => new Bitmap(1, 1);
        internal static Bitmap store => new Bitmap(1, 1);
        internal static Bitmap subject => new Bitmap(1, 1);
        internal static Bitmap submit => new Bitmap(1, 1);
        internal static Stream swipe => Silence();
        internal static Bitmap table => new Bitmap(1, 1);
        internal static Bitmap tdlogo => new Bitmap(1, 1);
        internal static Bitmap terms => new Bitmap(1, 1);
        internal static Bitmap test => new Bitmap(1, 1);
        internal static Bitmap text_file => new Bitmap(1, 1);
        internal static Bitmap topic => new Bitmap(1, 1);
        /// <summary>
        /// A self-closing root element. An XML parser yields a root with no children, so a loop
        /// over the topics runs zero times.
        /// </summary>
        internal static string topics => "<topics />";
        internal static Bitmap transaction => new Bitmap(1, 1);
        internal static Bitmap trending => new Bitmap(1, 1);
        internal static Bitmap undo => new Bitmap(1, 1);
        internal static Bitmap update => new Bitmap(1, 1);
        internal static Bitmap upload => new Bitmap(1, 1);
        internal static Bitmap user => new Bitmap(1, 1);
        internal static Bitmap user_black => new Bitmap(1, 1);
        internal static Bitmap video_file => new Bitmap(1, 1);
        internal static Bitmap warning => new Bitmap(1, 1);
        internal static string words => "words";
        internal static Bitmap wrong => new Bitmap(1, 1);
        internal static Bitmap xls_file => new Bitmap(1, 1);
        internal static Bitmap year => new Bitmap(1, 1);
        internal static Bitmap zip_file => new Bitmap(1, 1);
    }
}
