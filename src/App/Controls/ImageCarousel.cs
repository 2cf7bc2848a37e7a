using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace App.Controls {
	/// <summary>
	/// データの画像配列をスライドショーに指定した秒数で切り替えるクラス（切り替えるごとにアニメーションを実行する）
	/// </summary>
	class ImageCarousel {
		/// <summary>
		/// スライドショーを表示する親のコントロール
		/// </summary>
		private Control parent;

		/// <summary>
		/// 表示する（元の）画像データ配列
		/// </summary>
		private List<Dictionary<string, string>> items;

		/// <summary>
		/// スライドショーの画像の表示用のピクチャーボックス
		/// </summary>
		private PictureBox pictureBox;

		/// <summary>
		/// 画像の連番用ラジオボタンレイアウト
		/// </summary>
		private FlowLayoutPanel buttonLayout;

		/// <summary>
		/// 自動スライドショーの切り替え間隔[ms]
		/// </summary>
		public int SlideInterval = 10000;

		/// <summary>
		/// 自動切り替えのタイマー
		/// </summary>
		private System.Windows.Forms.Timer timer;

		/// <summary>
		/// スライドショー切り替え用のボタン領域の高さ[px]
		/// </summary>
		private int buttonAreaHeight = 50;

		/// <summary>
		/// スライドショー切り替え用のボタンのサイズ[px]
		/// </summary>
		private int buttonSize = 20;

		/// <summary>
		/// スライドショー切り替え用のボタンのマージン[px]
		/// </summary>
		private int buttonMargin = 2;

		/// <summary>
		/// ラジオボタンの背景色
		/// </summary>
		private Color buttonColor;

		/// <summary>
		/// ラジオボタン選択中の背景色
		/// </summary>
		private Color selectedButtonColor;

		/// <summary>
		/// 画像切り替えのアニメーション
		/// </summary>
		public AnimationBase Effect;

		/// <summary>
		/// 現在の画像切り替えのアニメーション
		/// </summary>
		private PictureTransition currentTransition;

		/// <summary>
		/// 現在表示中（スタート画像）
		/// </summary>
		private int currentIndex;

		/// <summary>
		/// 前回表示した（エンド画像）
		/// </summary>
		private int previousIndex;

		/// <summary>
		/// 画像切り替え中か
		/// </summary>
		private bool isTransitioning;

		/// <summary>
		/// 手動切り替え中
		/// </summary>
		private bool isPaused = false;

		/// <summary>
		/// 画像がない
		/// </summary>
		private bool isEmpty;
		
		/// <summary>
		/// 画像がないか
		/// </summary>
		public bool IsEmpty() {
			return isEmpty;
		}

		/// <summary>
		/// 連番ボタンリスト
		/// </summary>
		private List<EllipsePanel> buttons = new List<EllipsePanel>();

		/// <summary>
		/// 画像枚数
		/// </summary>
		private int imageCount;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="sp">親のコントロール</param>
		/// <param name="pp">画像データ</param>
		/// <param name="sc">ボタンの背景色</param>
		/// <param name="ec">ボタン（選択中）の背景色</param>
		public ImageCarousel(Control sp, List<Dictionary<string, string>> pp, Color sc, Color ec) {
			// プロパティ
			this.parent = sp;
			// The list is kept by reference, so Release clearing it also clears the caller's list.
			this.items = pp;
			this.buttonColor = sc;
			this.selectedButtonColor = ec;
			this.imageCount = pp.Count;

			// パネルが0なら何もしない
			if(pp.Count == 0) {
				// With no items no picture box, timer or buttons are created, so any member that
				// touches them must not be called on an empty carousel.
				isEmpty = true;
				return;
			}

			// アニメーション
			Effect = new App.Editors.ZoomToFit(1, true);

			// スライドショーを開始する
			Initialize();
		}

		/// <summary>
		/// index番目の画像を返す
		/// </summary>
		/// <param name="index">配列番号</param>
		/// <param name="fit">表示領域に合わせて変換するか</param>
		/// <returns></returns>
		private System.Drawing.Image GetImage(int index, bool fit = false) {
			// The file path comes from the entry under the key from StringTable; an entry without
			// that key throws here.
			System.Drawing.Image image = ImageExtensions.LoadImageFromFile(items[index][StringTable.GetString293()]);

			if(fit) {
				// Only the first picture is fitted here; PictureTransition resizes the later ones
				// to the box size itself.
				image = ImageExtensions.ResizeImage(image, pictureBox.Size, false);
			}
			return image;
		}

		/// <summary>
		/// index番目の画像のリンクを返す
		/// </summary>
		/// <param name="index">配列番号</param>
		/// <returns></returns>
		private string GetLink(int index) {
			var item = items[index];

			// リンクが存在しないならブランクを返す
			if(!item.ContainsKey(StringTable.GetString294())) {
				return StringTable.GetString3();
			}

			return item[StringTable.GetString294()];
		}

		/// <summary>
		/// 押したときはリンクを開く
		/// </summary>
		private void PictureBox_Click(object sender, System.EventArgs e) {
			OpenSelectedLink();
		}

		/// <summary>
		/// 選択中のリンクを新しいウインドウで開く
		/// </summary>
		private void OpenSelectedLink() {
			// Clicks during a change are ignored so the link always matches the picture already on
			// screen.
			if(isTransitioning || IsEmpty()) {
				return;
			}

			var link = GetLink(currentIndex);
			if(link.Length == 0) {
				return;
			}

			// The link is started as a process only if it passes the whole-string match check.
			if(StringHelpers.IsWholeMatch(link)) {
				System.Diagnostics.Process.Start(link);
			}
		}

		/// <summary>
		/// 自動切り替えのタイマー
		/// </summary>
		private void Timer_Tick(object sender, System.EventArgs e) {
			MoveNext();
		}

		/// <summary>
		/// アニメーション終了後
		/// </summary>
		private void Transition_Finished(object sender, System.EventArgs e) {
			isTransitioning = false;

			// 以前の番号に対応するボタンは消灯する
			SetButtonState(buttons[previousIndex]);

			// ボタンの選択状体も更新する
			SetButtonState(buttons[currentIndex], true);

			// 番号を更新する
			previousIndex = currentIndex;

			// The timer stays off after a change while the mouse is over the picture; MouseLeave
			// restarts it through Resume.
			if(!isPaused) {
				timer.Enabled = true;
			}
		}

		/// <summary>
		/// 任意のインデックスへ移動する（連番ボタン用）
		/// </summary>
		/// <param name="index">移動先画像番号</param>
		private void MoveTo(int index) {
			// アニメーション実行中、もしくはアニメーションしないモードなら何もしない、もしくは現在の画像と同じなら何もしない
			if(isTransitioning || isPaused || index == currentIndex) {
				return;
			}

			// Tags run from 0 to count-1, so the modulo only matters if the item count has changed
			// since the buttons were made.
			currentIndex = index % imageCount;

			StartTransition();
		}

		/// <summary>
		/// 次の画像に移動する
		/// </summary>
		private void MoveNext() {
			if(isTransitioning || isPaused) {
				return;
			}

			// Wraps the last picture to the first, e.g. with 3 pictures index 2 goes to 0.
			currentIndex = (currentIndex + 1) % imageCount;

			StartTransition();
		}

		/// <summary>
		/// 画像切り替えアニメーションを開始する
		/// </summary>
		private void StartTransition() {
			// Stopped first so no tick can start a second change while this one runs;
			// Transition_Finished turns it back on.
			timer.Enabled = false;

			// アニメーションの1枚目をスタート画像にする
			System.Drawing.Image startImage = pictureBox.Image.Clone() as System.Drawing.Image;
			System.Drawing.Image endImage = GetImage(currentIndex);
			// Moving from 1 to 3 gives -2 and from 3 to 0 gives 3, so the sign tells the effect
			// which way to move.
			Effect.SetDirection(-(currentIndex - previousIndex)); // 実行方向を指定する

			// 次の画像切り替えオブジェクトを作成する
			currentTransition = new PictureTransition(pictureBox, startImage, endImage, Effect, Transition_Finished, false);
			currentTransition.Start();
		}

		/// <summary>
		/// スライドショーを開始する
		/// </summary>
		public void Reset() {
			// 全ての画像切り替えオブジェクトを削除する
			if(currentTransition != null && !currentTransition.IsFinished()) {
				currentTransition.Finish();
				// A change cut short never reaches Transition_Finished, so its old button is
				// cleared here instead.
				SetButtonState(buttons[previousIndex]);
			}

			currentIndex = 0; // 1枚（元）目に戻す
			previousIndex = 0;

			pictureBox.Image = GetImage(currentIndex, true);

			isPaused = false; // 自動切り替えを再開する
			isTransitioning = false;

			// 複数枚ある場合のみ
			if(imageCount > 1) {
                timer.Enabled = true;
			}

			// 最初の要素を更新する
			SetButtonState(buttons[0], true);
		}

		/// <summary>
		/// 手動へ切り替える
		/// </summary>
		public void Pause() {
			timer.Enabled = false;

			isPaused = true;
		}

		/// <summary>
		/// 自動へ切り替える
		/// </summary>
		public void Resume() {
			isPaused = false;

			// During a change the timer is left off; Transition_Finished enables it when the
			// change ends.
			if(!isTransitioning && imageCount > 1) {
				timer.Enabled = true;
			}
		}

		/// <summary>
		/// クリア
		/// </summary>
		public void Release() {
			timer.Enabled = false;
			timer.Dispose();

			items.Clear();
			foreach(var item in buttons) {
				item.Dispose();
			}
			buttons.Clear();
		}

		/// <summary>
		/// 画像表示エリア
		/// </summary>
		public void Initialize() {
			// Everything else in the parent is removed; the carousel takes the whole area.
			parent.Controls.Clear();

			// 表示用画像
			int s = parent.Width;
			// The picture takes the parent's height minus the button strip, and the strip is
			// placed right under it.
			int e = parent.Height - buttonAreaHeight;
			pictureBox = new System.Windows.Forms.PictureBox {
				Width = s ,
				Height = e ,
				Margin = new Padding(0) ,
				Top = 0 ,
				Left = 0 ,
				Cursor = Cursors.Hand
			};

			// 押したときはリンクを開く
			pictureBox.Click += PictureBox_Click;

			// マウスを持ってきたら画像切り替えをストップする
			pictureBox.MouseEnter += PictureBox_MouseEnter;
			pictureBox.MouseLeave += PictureBox_MouseLeave;

			// ラジオボタンレイアウト
			var buttonPanel = CreateButtonPanel();
			buttonPanel.Top = e;

			parent.Controls.Add(pictureBox);
			parent.Controls.Add(buttonPanel);

			// 自動切り替えのタイマー
			timer = new System.Windows.Forms.Timer();
			// The interval is read once here, so changing SlideInterval later has no effect on a
			// running carousel.
			timer.Interval = SlideInterval;
			timer.Tick += Timer_Tick;
		}

		/// <summary>
		/// マウスが離れたら自動切り替えを再開する
		/// </summary>
		private void PictureBox_MouseLeave(object sender, System.EventArgs e) {
			Resume();
		}

		/// <summary>
		/// マウスを持ってきたら画像切り替えをストップする
		/// </summary>
		private void PictureBox_MouseEnter(object sender, System.EventArgs e) {
			Pause();
		}

		/// <summary>
		/// ラジオボタンレイアウトを作る
		/// </summary>
		/// <returns></returns>
		private Panel CreateButtonPanel() {
			// 親
			var panel = new Panel {
				Width = parent.Width ,
				Height = buttonAreaHeight ,
				Margin = new Padding(0) ,
				Left = 0
			};

			buttonLayout = new FlowLayoutPanel {
				FlowDirection = FlowDirection.LeftToRight ,
				AutoSize = true ,
				AutoSizeMode = AutoSizeMode.GrowAndShrink
			};

			int count = items.Count;
			for(int i = 0; i < count; i++) {
				var button = new EllipsePanel(buttonColor) {
					Width = buttonSize ,
					Height = buttonSize ,
					Margin = new Padding(buttonMargin) ,
					Tag = i ,
					AutoSize = false ,
					Cursor = Cursors.Hand
				};

				// 移動ボタンの処理
				button.Click += Button_Click;

				// Each button's Tag holds its index, which Button_Click reads back to jump to that
				// picture.
				buttonLayout.Controls.Add(button);
				buttons.Add(button);
			}

			panel.Controls.Add(buttonLayout);

			// ボタンを中央に配置する
			buttonLayout.Left = (panel.Width - buttonLayout.Width) / 2;
			buttonLayout.Top = (panel.Height - buttonLayout.Height) / 2;

			return panel;
		}

		/// <summary>
		/// 連番ボタンの選択状態を設定する
		/// </summary>
		private void SetButtonState(EllipsePanel button, bool selected = false) {
			var color = selected ? selectedButtonColor : buttonColor;

			// 背景色を設定する
			button.SetColor(color);
		}

		/// <summary>
		/// 連番ボタンを押したときはその画像へ移動する
		/// </summary>
		private void Button_Click(object sender, System.EventArgs e) {
			// Tag must be the int set in CreateButtonPanel; any other sender would throw here.
			var index = (int)(sender as System.Windows.Forms.Control).Tag;
			MoveTo(index);
		}
	}
}
