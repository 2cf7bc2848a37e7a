/*
 * Shows one floating toast panel at a time from all-static state. Show first resets any toast
 * still on screen, wraps the text in a label or takes the given control, adds the panel to the
 * parent, places it by the chosen Position and starts the shared 100 ms timer. Each tick adds the
 * interval to elapsed and shifts the panel by stepX and stepY. Once elapsed reaches duration,
 * ResetState disposes the panel and it is set to null. Calling Show again replaces the current
 * toast rather than stacking a second one.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace App.Controls {
	/// <summary>
	/// クイックラベルクラス（ラベルを手前に表示させて，一定時間後に自動的に削除する）
	/// </summary>
	public class ToastNotifier {

		/// <summary>
		/// 表示位置の指示
		/// </summary>
		public enum Position {
			/// <summary>
			/// 表示場所を親オブジェクトの中心に置く
			/// </summary>
			Center,

			/// <summary>
			/// 表示位置を、マウス座標に設定する
			/// </summary>
			Cursor,

			/// <summary>
			/// 親の左端中央
			/// </summary>
			Left,

			/// <summary>
			/// 親の右端中央
			/// </summary>
			Right,

			/// <summary>
			/// Top centers the panel along the parent's top edge; Down centers it along the bottom
			/// edge.
			/// </summary>
			Top,

			Down,
			/// <summary>
			/// 親の左上
			/// </summary>
			Start,

			/// <summary>
			/// These moving positions start at one edge and shift by a fixed step on each tick
			/// toward the opposite edge.
			/// </summary>
			LeftRight,
			RightLeft,
			TopDown,
			DownTop,
			TopDownDiagonal,
			DownTopDiagonal
		}

		/// <summary>
		/// ラベルの表示時間（10秒）
		/// </summary>
		public const int LongDuration = 10000;

		/// <summary>
		/// ラベルの表示時間（6秒）
		/// </summary>
		public const int MediumDuration = 6000;

		/// <summary>
		/// ラベルの表示時間（3秒）
		/// </summary>
		public const int ShortDuration = 3000;

		/// <summary>
		/// ラベルの移動タイマーの周期[ms]
		/// </summary>
		private const int TickInterval = (100);

		/// <summary>
		/// 表示するパネル
		/// </summary>
		private static System.Windows.Forms.Panel panel = null;

		/// <summary>
		/// タイマーのイベントを登録済みか
		/// </summary>
		private static bool isTickRegistered = false;

		/// <summary>
		/// ラベルの移動実施タイマー
		/// </summary>
		private static System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = TickInterval };

		/// <summary>
		/// 背景色
		/// </summary>
		private static Color backColor = ColorTranslator.FromHtml(StringTable.GetString296());

		/// <summary>
		/// 移動タイプ
		/// </summary>
		private static Position position = Position.Center;

		/// <summary>
		/// 表示時間[ms] 短すぎるとIntervalより大きくしないと見られない
		/// </summary>
		private static int duration = 6000;

		/// <summary>
		/// Milliseconds since the toast appeared, compared with duration on each tick.
		/// </summary>
		private static int elapsed = 0;

		/// <summary>
		/// Pixels moved per tick; ResetState sets both to zero whenever it drops a panel, so static
		/// positions keep a still panel.
		/// </summary>
		private static int stepX = 0;

		private static int stepY = 0;

		/// <summary>
		/// クイックテキスト
		/// </summary>
		/// <param name="parent">親コントロール</param>
		/// <param name="text">テキスト</param>
		/// <param name="displayTime">表示時間[ms]</param>
		/// <param name="displayPosition">表示位置</param>
		public static void Show(Control parent, string text, int displayTime = 6000, Position displayPosition = Position.Center) {
			// ResetState must run before CreatePanel, because it disposes whatever panel the
			// shared field still points to.
			ResetState();
			CreatePanel();

			// プロパティ
			duration = displayTime;

			var label = new System.Windows.Forms.Label {
				Text = text ,
				Left = 5 ,
				Top = 5 ,
				Padding = new Padding(10) ,
				AutoSize = true ,
				ForeColor = Color.White ,
				Font = new Font(StringTable.GetString295(), 11, FontStyle.Regular)
			};

			panel.Controls.Add(label);

			// 親にいれる
			parent.Controls.Add(panel);

			// 位置の計算をする
			position = displayPosition;
			// UpdatePosition reads panel.Width and Height, so it runs after the content and the
			// panel have been added.
			UpdatePosition(parent);

			// 削除するタイマーを掛け始める
			timer.Enabled = true;

			// 最後に手前へ
			panel.BringToFront();
		}

		/// <summary>
		/// 画像も表示する
		/// </summary>
		/// <param name="parent">親コントロール</param>
		/// <param name="content">表示するコントロール</param>
		/// <param name="displayTime">表示時間[ms]</param>
		/// <param name="displayPosition">表示位置</param>
		public static void Show(Control parent, Control content, int displayTime = 6000, Position displayPosition = Position.Center) {
			ResetState();
			CreatePanel();

			duration = displayTime;

			// The content becomes a child of the panel, so disposing the panel on expiry disposes
			// the content too.
			panel.Controls.Add(content);

			// 親にいれる
			parent.Controls.Add(panel);

			// 位置の計算をする
			position = displayPosition;
			UpdatePosition(parent);

			// 削除するタイマーを掛け始める
			timer.Enabled = true;

			// 最後に手前へ
			panel.BringToFront();
		}

		/// <summary>
		/// 表示位置を指定する
		/// </summary>
		/// <param name="parent"></param>
		private static void UpdatePosition(Control parent) {
			// 表示に必要なカウンタの数
			int steps = Convert.ToInt32(Math.Ceiling((decimal)duration / TickInterval));

			// 移動先の座標を求める
			int maxLeft = parent.Width - panel.Width;
			// With a panel 40 px high in a parent 400 px high, maxTop is 360.
			int maxTop = parent.Height - panel.Height;
			int centerLeft = (parent.Width - panel.Width) / 2;
			int centerTop = (parent.Height - panel.Height) / 2;

			if(position == Position.DownTop) {
				stepX = 0;
				// For example, duration 6000 gives 60 steps and a stepY of -6. The 60th tick
				// removes the toast, so only 59 moves happen and the panel ends at Top 6. Integer
				// division can also leave the panel short of the far edge.
				stepY = (-maxTop) / steps;

				// 最初の位置
				panel.Left = centerLeft;
				panel.Top = maxTop;
			} else if(position == Position.TopDown) {
				stepX = 0;
				stepY = maxTop / steps;

				// 最初の位置
				panel.Left = centerLeft;
				panel.Top = 0;
			} else if(position == Position.LeftRight) {
				stepX = maxLeft / steps;
				stepY = 0;

				// 最初の位置
				panel.Left = 0;
				panel.Top = centerTop;
			} else if(position == Position.RightLeft) {
				stepX = (-maxLeft) / steps;
				stepY = 0;

				// 最初の位置
				panel.Left = maxLeft;
				panel.Top = centerTop;
			} else if(position == Position.TopDownDiagonal) {
				stepX = maxLeft / steps;
				stepY = maxTop / steps;

				// 最初の位置
				panel.Left = 0;
				panel.Top = 0;
			} else if(position == Position.DownTopDiagonal) {
				stepX = (-maxLeft) / steps;
				stepY = (-maxTop) / steps;

				// 最初の位置
				panel.Left = maxLeft;
				panel.Top = maxTop;
			} else if(position == Position.Center) {
				// Static positions leave stepX and stepY unchanged and rely on their being zero.
				panel.Left = centerLeft;
				panel.Top = centerTop;
			} else if(position == Position.Left) {
				panel.Left = 0;
				panel.Top = centerTop;
			} else if(position == Position.Right) {
				panel.Left = maxLeft;
				panel.Top = centerTop;
			} else if(position == Position.Top) {
				panel.Left = centerLeft;
				panel.Top = 0;
			} else if(position == Position.Down) {
				panel.Left = centerLeft;
				panel.Top = maxTop;
			} else if(position == Position.Start) {
				panel.Left = 0;
				panel.Top = 0;
			} else if(position == Position.Cursor) {
				PlaceNearCursor(parent);
			}
		}

		/// <summary>
		/// 処理のためのリセットをする
		/// </summary>
		private static void ResetState() {
			// The flag keeps Timer_Tick subscribed only once. Without it, every Show would add
			// another handler and each tick would run it repeatedly.
			if(!isTickRegistered) {
				timer.Tick += Timer_Tick;
			}
			isTickRegistered = true;

			// On the first call there is no panel yet, so nothing is reset. Show then overwrites
			// duration and position anyway.
			if(panel != null) {
				timer.Enabled = false;
				panel.Dispose();

				// プロパティを初期値に戻す
				position = Position.Center;
				duration = 6000;

				stepX = 0;
				stepY = 0;
				elapsed = 0;
			}
		}

		/// <summary>
		/// 表示用のパネルを初期化する
		/// </summary>
		private static void CreatePanel() {
			panel = new Panel {
				BackColor = backColor ,
				AutoSize = true ,
				AutoSizeMode = AutoSizeMode.GrowAndShrink
			};
		}

		/// <summary>
		/// カーソル位置の近くに配置する
		/// </summary>
		/// <param name="parent"></param>
		private static void PlaceNearCursor(Control parent) {
			// マウスの位置を取得する
			Point cursor = parent.PointToClient(Cursor.Position);

			// 画面からはみ出さないように補正する
			var left = Math.Max(0, cursor.X);
			// Only negative coordinates are clamped; the panel is then placed 2 px right of and
			// below the pointer.
			var top = Math.Max(0, cursor.Y);

			// 位置を指定する
			panel.Left = left + 2;
			panel.Top = top + 2;
		}

		private static void Timer_Tick(object sender, System.EventArgs e) {
			// Each tick adds the timer interval, 100 ms, to elapsed.
			elapsed += timer.Interval;

			// 表示満了なら破棄する
			if(elapsed >= duration) {
				// ResetState stops the timer, disposes the panel and zeroes the counters; setting
				// panel to null then makes later calls skip it.
				ResetState();
				panel = null;
				return;
			}

			// タイムポイントをすすめる
			MoveStep();
		}

		/// <summary>
		/// 座標を更新する
		/// </summary>
		private static void MoveStep() {
			// Skips the move when the panel was dropped or already disposed with its parent.
			if(panel == null || panel.IsDisposed) {
				return;
			}

			panel.Left += stepX;
			panel.Top += stepY;

			// 手前に移動する
			panel.BringToFront();
		}
	}
}
