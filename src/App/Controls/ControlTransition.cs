using System;
using System.Drawing;
using System.Windows.Forms;

namespace App.Controls {
	/// <summary>
	/// コントロール切り替えアニメーション用
	/// </summary>
	public class ControlTransition {
		/// <summary>
		/// 親のコントロール
		/// </summary>
		private System.Windows.Forms.Control container;

		/// <summary>
		/// アニメーション実行後に置きたいコントロール
		/// </summary>
		private System.Windows.Forms.Control newControl;

		/// <summary>
		/// 切り替えアニメーションを表示するピクチャーボックス
		/// </summary>
		private System.Windows.Forms.PictureBox pictureBox;

		/// <summary>
		/// 切り替え終了後のメソッド
		/// </summary>
		private System.EventHandler finished;

		/// <summary>
		/// 切り替え終了直前のメソッド
		/// </summary>
		private System.EventHandler beforeSwitch;

		/// <summary>
		/// アニメーションタイプ
		/// </summary>
		private AnimationBase animation;

		/// <summary>
		/// アニメーション開始コントロールの画像
		/// </summary>
		private Image startImage;

		/// <summary>
		/// アニメーション終了コントロールの画像
		/// </summary>
		private Image endImage;

		/// <summary>
		/// アニメーションの切り替え周期タイマー
		/// </summary>
		private System.Windows.Forms.Timer timer;

		/// <summary>
		/// 最初のフレームまでの待ち時間[ms]
		/// </summary>
		public int FirstFrameDelay = 0;

		/// <summary>
		/// 切り替え周期[ms]
		/// </summary>
		private const int FrameInterval = 20;

		/// <summary>
		/// 合計切り替え時間[ms]
		/// </summary>
		public int Distance = 200;

		/// <summary>
		/// 切り替わった回数
		/// </summary>
		private int frameCount;

		/// <summary>
		/// 総切り替わり回数
		/// </summary>
		private int totalFrames;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="source">切り替えるコントロール</param>
		/// <param name="target">切り替え後に置くコントロール</param>
		/// <param name="effect">アニメーションタイプ</param>
		/// <param name="onFinished">切り替え終了後のメソッド</param>
		/// <param name="onBeforeSwitch">切り替え終了直前のメソッド</param>
		public ControlTransition(System.Windows.Forms.Control source, System.Windows.Forms.Control target, AnimationBase effect, System.EventHandler onFinished = null, System.EventHandler onBeforeSwitch = null) {
			container = source;
			newControl = target;
			finished = onFinished;
			beforeSwitch = onBeforeSwitch;
			animation = effect;

			// 開始要素のビットマップを取得する
			startImage = ImageExtensions.CaptureControlImage(source);

			// ピクチャーボックスを生成する
			pictureBox = new System.Windows.Forms.PictureBox {
				Width = source.Width ,
				Height = source.Height ,
				Top = source.Top ,
				Left = source.Left ,
				SizeMode = PictureBoxSizeMode.Normal ,
				BackgroundImageLayout = ImageLayout.None
			};

			// 開始要素を初期値にする
			pictureBox.Image = startImage.Clone() as Image;

			// The snapshot box is put over the source in its parent, so the swap underneath stays
			// hidden until the animation ends.
			source.Parent.Controls.Add(pictureBox);
			pictureBox.BringToFront();

			// 移動アニメーション開始前の初期画面を前面に配置しておく
			source.Controls.Clear();
			source.Controls.Add(target);
			// Mono sizes a scrolling panel's scroll bars only once it has a window; hidden and shown
			// again, the page's panels (built before they had one) lay out their scroll bars.
			target.Visible = false; target.Visible = true;

			// 切り替え直前の処理
			if(beforeSwitch != null) {
				// Runs after the new control is in place but before the end snapshot is taken, so
				// changes made here show in the end image.
				beforeSwitch(this, null);
			}

			// 終了要素のビットマップを取得する
			endImage = ImageExtensions.CaptureControlImage(source);

			// アニメーション用タイマー（始点は切り替え直後から）
			timer = new System.Windows.Forms.Timer();
			timer.Tick += Timer_Tick;
		}

		/// <summary>
		/// 実行時に何度も呼ばれる
		/// </summary>
		private void Timer_Tick(object sender, System.EventArgs e) {
			// 最初だけ待ち時間の値になっている
			if(FirstFrameDelay > 0) {
				// The first tick may wait for FirstFrameDelay; later ticks use the normal frame
				// interval.
				timer.Interval = FrameInterval;
				FirstFrameDelay = 0;
			}

			frameCount++;

			// Stopped while the frame is drawn so a slow frame does not queue up further ticks.
			timer.Enabled = false;
			animation.Advance();

			// 合計時間に達したら処理を停める
			if(frameCount >= totalFrames) {
				Finish();
			} else {
				timer.Enabled = true;
			}
		}

		/// <summary>
		/// アニメーション切り替えを始める
		/// </summary>
		public void Start() {
			// 開始直後の時間を変える
			timer.Interval = (FirstFrameDelay > 0) ? FirstFrameDelay : FrameInterval;

			// 切り替わる回数を計算する
			totalFrames = Distance / FrameInterval; // 回数[回]

			// 開始直後に手前にしておく（こうしないと前面に出ての見た目が切り替え前になってしまう）
			pictureBox.BringToFront();

			// 実行方法を選びアニメーションの準備をする
			animation.Initialize(pictureBox, startImage, endImage, totalFrames , FrameInterval, Distance);

			// 切り替わりアニメーションを開始する
			timer.Enabled = true;
		}

		/// <summary>
		/// アニメーションを停止する
		/// </summary>
		public void Finish() {
			timer.Enabled = false;
			timer.Dispose();
			// Calling Finish a second time would fail here because the timer is now null.
			timer = null;

			// 切り替えの回数をリセットしておく
			frameCount = 0;

			// 必ず破棄する（ピクチャーボックスを切り替えるならメモリリークに）
			if(pictureBox.Image != null) { pictureBox.Image.Dispose(); }
			if(pictureBox.BackgroundImage != null) { pictureBox.BackgroundImage.Dispose(); }
			pictureBox.Dispose();

			// ビットマップインスタンスも破棄する
			startImage.Dispose();
			endImage.Dispose();

			// 最後にやっておきたいこと
			animation.Reset();

			// 切り替え完全終了時の処理
			if(finished != null) {
				// The container is passed as sender, not this object.
				finished(container, null);
			}

			// ガベージコレクションを追加
			GC.Collect();
			GC.WaitForPendingFinalizers();
		}
	}
}
