/*
 * Implements a device-bound license check and a tiled menu. ActivationKey derives the expected
 * twelve-character key from a device identifier plus KeySalt and compares it with the key KeyStore
 * loads. When a matching key is entered, it stores the key and uploads pending records.
 * TileBuilder collects tile data in parallel lists, and BuildTiles picks a column count for each
 * tile and creates one ModuleTile per entry. Each ModuleTile adds its own panel to the container
 * and reports hover to a shared TileSelectionTracker, which shows the hovered tile's description
 * and hides the one shown before.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Dialogs;
using Chat;
using Admissions;
using ZenteVia;
using App.Controls;

namespace App.Navigation {

    class ActivationKey {
        
        public static string Accumulator = StringTable.GetString3();
        public static string DeviceId;
        public static string ValidKey;
        public static string Workspace = StringTable.GetString3();
        public static string KeyAlphabet;
        private static char PadChar = Convert.ToChar(StringTable.GetString11());
        private static int RepeatCount = 3; //同じ値をつくる重複回数

        public static string ProductCode;
        public static string ProductName;
        public static string LicenseOwner;
        public static string KeySalt;
        public static string ProductEdition;
        public static string LicenseType;

        /// <summary>
        /// Recomputes ValidKey on each call through InitializeKey, then returns whether it equals
        /// the key KeyStore.LoadKey returns.
        /// </summary>
        public static bool IsActivated() {
            InitializeKey();
            bool checking = true;
            while (checking) {
                if (ValidKey.Equals(KeyStore.LoadKey())) {
                    return true;
                }
                return false;
            }
            return false;
        }

        public static bool TryActivate(string key) { //ライセンス認証
            // Rejects any key whose trimmed length is not twelve, the length GenerateKey produces.
            // The equality test below uses the untrimmed key, so a key with leading or trailing
            // spaces passes this check but must still match ValidKey exactly.
            if (key.Trim().Length != 12 || key.Length == 0) {
                return false;
            }
            // ValidKey must already have been computed by InitializeKey, as IsActivated does. On a
            // match, the key is persisted, the license state is saved, and pending records are
            // uploaded, in that order.
            if (key == ValidKey) {
                KeyStore.SaveKey(key);
                AppState.SaveLicenseKey();
                ApiClient client = new ApiClient();
                client.UploadPendingRecords(null);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Both values derive from the device identifier with KeySalt appended as it stands at call
        /// time. Any exception from either step ends the message loop on this thread through
        /// Application.ExitThread.
        /// </summary>
        public static void InitializeKey() {
            try {
                DeviceId = DeviceInfo.GenerateDeviceKey();
                ValidKey = GenerateKey(DeviceId + KeySalt);
            } catch {
                Application.ExitThread();
            }
        }


        //ライセンス認証キーの生成
        public static string GenerateKey(string source) {
            //各処理で得た文字列を結合し、内容を隠す
            string key = StringTable.GetString3();
            // bitWidth is the number of binary digits in the alphabet length. For an alphabet of
            // 36 characters, 36 is 100100 in binary, so each chunk read later is 6 bits wide.
            int alphabetLength = KeyAlphabet.Length;
            int bitWidth = Convert.ToString(alphabetLength, 2).Length;

            string bits = StringTable.GetString3();
            int sourceLength = source.Length;
            string charset = StringTable.GetKeyCharset();

            // For each source character, appends three parts: the binary code of the charset
            // character at position code modulo the charset length, the binary code itself, and
            // the character's KeyAlphabet index padded to bitWidth with PadChar and shuffled.
            for (int i = 0; i < sourceLength; i++) {
                int code = char.ConvertToUtf32(source, i);
                string mapped = Convert.ToString(char.ConvertToUtf32(charset, code % charset.Length), 2);
                int index = KeyAlphabet.IndexOf(source[i]);

                // A character absent from KeyAlphabet takes the last index, so any input yields an
                // index within the alphabet.
                if (index < 0) {
                    index = alphabetLength - 1;
                }

                bits += mapped + Convert.ToString(code, 2) + StringExtensions.ShuffleCharacters(Convert.ToString(index, 2).PadLeft(bitWidth, PadChar));
            }

            string repeated = StringTable.GetString3();
            for (int count = 0; count < RepeatCount; count++) {
                repeated += bits;
            }

            // Joins the first half of a shuffled copy with the second half of the unshuffled
            // repetition. For a 10-character repetition, half is 5, so characters 0 to 4 come from
            // the shuffled copy and 5 to 9 from the original.
            string shuffled = StringExtensions.ShuffleCharacters(repeated);
            string original = repeated;
            int half = repeated.Length / 2;
            string mixed = shuffled.Substring(0, half) + original.Substring(half);//中央に挿入
            mixed = StringExtensions.ToggleCharacters(mixed);
            //反転する
            int mixedLength = mixed.Length;

            // Reads the mixed string in bitWidth-sized chunks, parses each as base 2 and maps it
            // into KeyAlphabet by modulo. A trailing chunk shorter than bitWidth is dropped.
            // Convert.ToInt32 with base 2 throws unless every chunk holds only 0 and 1 characters.
            for (int position = 0; position < mixedLength; position += bitWidth) {
                if (position + bitWidth > mixedLength) {
                    break;
                }
                int alphabetIndex = Convert.ToInt32(mixed.Substring(position, bitWidth), 2) % alphabetLength;
                key += KeyAlphabet[alphabetIndex].ToString();
            }
            // Substring(0, 12) throws if fewer than twelve characters were produced, so the source
            // must yield at least twelve full chunks.
            return StringExtensions.ShuffleCharacters(key).Substring(0, 12);
        }

    }

    class ModuleTile {
        System.Windows.Forms.Control control;

        public string Title;

        EventHandler clickHandler;

        RoundedLabel badge;

        System.Drawing.Color darkColor;
        System.Drawing.Color baseColor;
        System.Windows.Forms.Label detailLabel;
        private static string[] tileColors = { "#1F4E79", "#8B0000", "#006400", "#6A0DAD", "#009688", "#B8860B", "#5D4037", "#00897B", "#8B0000" };

        /// <summary>
        /// Shared by every tile constructed and advanced once per constructor call, so colors keep
        /// cycling across menus. With nine colors, the tenth tile (index 9) wraps back to the
        /// first.
        /// </summary>
        private static int tileIndex = 0;
        
        TileSelectionTracker tracker;


        /// <summary>
        /// メニューCardを表示する
        /// </summary>
        public ModuleTile(System.Windows.Forms.Control parent, string title, string description, System.Drawing.Image image, EventHandler onClick, TileSelectionTracker selectionTracker, bool isNew = false, int columns = 2, int rows = 3) {
            tracker = selectionTracker;
            control = parent;
            Title = title;
            clickHandler = onClick;

            int margin = 2;
            // Each tile takes an equal share of the parent, less a margin on both sides. A
            // 900-wide parent with three columns gives 300 - 4 = 296.
            int width = (control.Width / columns) - (2 * margin);
            // Sized for the rows the tiles fill, at least three.
            int height = (control.Height / rows) - (2 * margin);
            //色替え
            var color = System.Drawing.ColorTranslator.FromHtml(tileColors[tileIndex % tileColors.Length]);
            System.Drawing.Color lightColor = ImageExtensions.BlendColorWithWhite(color, 0.8f);

            baseColor = color;
            darkColor = System.Windows.Forms.ControlPaint.Dark(color, 0.1f);

            System.Windows.Forms.Panel panel = new System.Windows.Forms.Panel() {
                Width = width,
                Height = height,
                BackColor = lightColor,
                Margin = new System.Windows.Forms.Padding(margin),
                Padding = new System.Windows.Forms.Padding(0),
                Cursor = System.Windows.Forms.Cursors.Hand,
            };

            control = panel;
            control.Click += OnClick;
            panel.MouseEnter += OnMouseEnter;
            panel.MouseLeave += OnMouseLeave;

            // Splits the height 30/40/rest between image, title and detail. For a height of 156,
            // that is 46, 62 and 156 - 46 - 62 - 2 = 46.
            int imageHeight = height * 3 / 10;
            int titleHeight = height * 4 / 10;
            int detailHeight = height - imageHeight - titleHeight - margin;

            int imageTop = 5;

            System.Windows.Forms.PictureBox picture = new System.Windows.Forms.PictureBox() {
                Width = width,
                Height = imageHeight - imageTop,
                Image = ImageExtensions.ApplyColorOverlay(image, color),
                SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom,
                Cursor = System.Windows.Forms.Cursors.Hand,
                Top = imageTop,
                Text = title,
            };
            // Each child wires the same hover and click handlers as the panel, so the tile reacts
            // the same wherever the pointer is over it.
            picture.MouseEnter += OnMouseEnter;
            picture.MouseLeave += OnMouseLeave;
            picture.Click += OnClick;
            panel.Controls.Add(picture);

            var titleLabel = new System.Windows.Forms.Label() {
                Width = width,
                Height = titleHeight,
                Text = title,
                Font = FontSet.MediumBoldFont,
                TextAlign = System.Drawing.ContentAlignment.MiddleCenter,
                AutoSize = false,
                ForeColor = color,
                Cursor = System.Windows.Forms.Cursors.Hand,
                Top = picture.Bottom,
            };

            titleLabel.MouseEnter += OnMouseEnter;
            titleLabel.MouseLeave += OnMouseLeave;
            titleLabel.Click += OnClick;
            panel.Controls.Add(titleLabel);

            detailLabel = new System.Windows.Forms.Label() {
                Width = width,
                Height = detailHeight,
                Text = description,
                Font = FontSet.XSmallFont,
                TextAlign = System.Drawing.ContentAlignment.MiddleCenter,
                AutoSize = false,
                ForeColor = System.Drawing.Color.White,
                Cursor = System.Windows.Forms.Cursors.Hand,
                Top = titleLabel.Bottom,

                Visible = false,
                BackColor = System.Windows.Forms.ControlPaint.Dark(darkColor, 0.05f),
            };

            detailLabel.MouseEnter += OnMouseEnter;
            detailLabel.MouseLeave += OnMouseLeave;
            detailLabel.Click += OnClick;
            panel.Controls.Add(detailLabel);

            if (isNew) {
                //最新のバッジ
                badge = ControlFactory.CreateTextBadge("最新", new System.Nullable<System.Drawing.Color>(Theme.ButtonColor), FontSet.MediumBoldFont);
                badge.Width = 50;
                badge.Left = width - badge.Width - margin;
                badge.Top = margin;
                panel.Controls.Add(badge);
                badge.BringToFront();
            }

            parent.Controls.Add(panel);
            tileIndex += 1;
        }

        /// <summary>
        /// Forwards the click with the tile itself as sender rather than the clicked child, so
        /// handlers can read Title or call ToString.
        /// </summary>
        void OnClick(object sender, System.EventArgs e) {
            if (clickHandler == null) {
                return;
            }
            clickHandler.Invoke(this, e);
        }

        void OnMouseEnter(object sender, System.EventArgs e) {
            tracker.Select(this);
        }

        void OnMouseLeave(object sender, System.EventArgs e) {
            tracker.Deselect(this);
        }

        /// <summary>
        /// ラベルを表示
        /// </summary>
        public void ShowDetail() {
            detailLabel.Visible = true;//ラベル表示
        }

        /// <summary>
        /// ラベルを非表示
        /// </summary>
        public void HideDetail() {
            detailLabel.Visible = false;
        }

        public override string ToString() {
            return Title;
        }
    }

    class TileBuilder {
        public int Count => names.Count;
        /// <summary>
        /// メニューの名前
        /// </summary>
        List<string> names = new List<string>();
        /// <summary>
        /// メニューに表示する説明文
        /// </summary>
        List<string> descriptions = new List<string>();
        /// <summary>
        /// メニューに表示する画像
        /// </summary>
        List<Image> images = new List<Image>();
        /// <summary>
        /// メニュー押下時のイベント
        /// </summary>
        List<EventHandler> handlers = new List<EventHandler>();
        /// <summary>
        /// メニューの最新表示
        /// </summary>
        List<bool> newFlags = new List<bool>();

        System.Windows.Forms.Control container;
        TileSelectionTracker tracker;
        public TileBuilder(System.Windows.Forms.Control parent, TileSelectionTracker selectionTracker) {
            container = parent;
            tracker = selectionTracker;
        }

        public void AddTile(string name, string description, System.Drawing.Image image, EventHandler handler, bool isNew = false) {
            names.Add(name);
            descriptions.Add(description);
            images.Add(image);
            handlers.Add(handler);
            newFlags.Add(isNew);
        }

        public void BuildTiles() {
            // rows rounds total / 3 up through integer division. Ten tiles give (10 + 2) / 3 = 4
            // rows, and nine or fewer give 3.
            int total = names.Count;
            // Rows of three, at least three rows.
            int rows = Math.Max(3, (total + 2) / 3);

            // Eight tiles give two half-width tiles and then six at one third of the width. Seven
            // tiles give four half-width and then three at one third. Fewer than seven are all
            // half-width, and nine or more are all one third.
            for (int i = 0; i < total; i++) {
                int columns = 3;
                if (total == 8) {
                    if (i <= 1) {
                        columns = 2;
                    }
                } else if (total == 7) {
                    if (i <= 3) {
                        columns = 2;
                    }
                } else if (total < 7) {
                    columns = 2;
                }

                // The tile object is discarded because its constructor already adds its panel to
                // the container and hooks its handlers.
                _ = new ModuleTile(container, names[i], descriptions[i], images[i], handlers[i], tracker, newFlags[i], columns, rows);

            }


        }

    }

    class TileSelectionTracker {
        /// <summary>
        /// 現在カーソルが当てられているCard
        /// </summary>
        private ModuleTile current;

        public TileSelectionTracker() { }
        /// <summary>
        /// 現在のCardを選択状態にする
        /// </summary>
        /// <param name="card">選択するCard</param>
        public void Select(ModuleTile card) {
            //もう一度来た
            if (current != null) {
                // Hovering the selected tile again does nothing. Hovering a different tile first
                // hides the previous tile's detail through Deselect.
                if (current == card) {
                    return;
                }

                Deselect();
            }

            card.ShowDetail();
            current = card;
        }

        /// <summary>
        /// ラベルを消す
        /// </summary>
        /// <param name="card">消すラベルのCard</param>
        public void Deselect(ModuleTile card = null) {
            //もうない
            if (current == null) {
                return;
            }
            if (card != null) {
                if (current == card) {
                    return;
                }
            }

            // Called with no argument, as Select does, this hides the current tile's detail and
            // clears the selection.
            current.HideDetail();
            current = null;
        }
    }
}
