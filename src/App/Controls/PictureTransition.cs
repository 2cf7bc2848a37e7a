using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace App.Controls {
	/// <summary>
	/// ピクチャーボックスに対する画像切り替えアニメーション用
	/// </summary>
	public class PictureTransition {
		/// <summary>
		/// 親コントロールに放り込むピクチャーボックス
		/// </summary>
		private PictureBox pictureBox;

		/// <summary>
		/// 画像切り替え前の画像
		/// </summary>
		private Image startImage;

		/// <summary>
		/// 画像切り替え後の画像
		/// </summary>
		private Image endImage;

		/// <summary>
		/// 画像切り替えで表示した後に画像を捨てるか
		/// </summary>
		private bool disposeImages = false;

		/// <summary>
		/// アニメーション終了後に処理を実行するメソッド
		/// </summary>
		private EventHandler finished;

		/// <summary>
		/// アニメーションタイプ
		/// </summary>
		private AnimationBase animation;

		/// <summary>
		/// 切り替わり周期タイマー
		/// </summary>
		private System.Windows.Forms.Timer timer;

		/// <summary>
		/// 最初のフレームまでの待ち時間[ms]
		/// </summary>
		public int FirstFrameDelay = 0;

		/// <summary>
		/// アニメーションの切り替わり間隔
		/// </summary>
		private const int FrameInterval = 20;

		/// <summary>
		/// アニメーションの長さ（始点から終点まで）
		/// </summary>
		public int Distance = 200;

		/// <summary>
		/// アニメーションの処理カウンタ
		/// </summary>
		private int frameCount;

		/// <summary>
		/// アニメーション終了としてこの回数で終了とみなす
		/// </summary>
		private int totalFrames;

		/// <summary>
		/// アニメーション終了済みか
		/// </summary>
		private bool isFinished;
		
		/// <summary>
		/// アニメーション終了済みか
		/// </summary>
		/// <returns></returns>
		public bool IsFinished() {
			return isFinished;
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public PictureTransition(PictureBox box, Image from, Image to, AnimationBase effect, EventHandler onFinished = null, bool dispose = false) {
			pictureBox = box;

			// 画像のサイズを調整する
			from = ImageExtensions.ResizeImage(from, box.Size, false);
			to = ImageExtensions.ResizeImage(to, box.Size, false);

			startImage = from;
			endImage = to;
			disposeImages = dispose;

			finished = onFinished;
			animation = effect;

			// アニメーション用タイマー（始点は切り替え直後から）
			timer = new Timer();
			timer.Tick += Timer_Tick;
			timer.Interval = FrameInterval;
		}

		/// <summary>
		/// アニメーションが開始されると、一定時間ごとに画像を切り替える
		/// </summary>
		private void Timer_Tick(object sender, System.EventArgs e) {
			// 最初だけ待ち時間の値になっている
			if(FirstFrameDelay > 0) {
				timer.Interval = FrameInterval;
				FirstFrameDelay = 0;
			}

			frameCount++;

			timer.Enabled = false;
			animation.Advance();
			// The timer is turned back on before the count check, but Finish then stops and
			// disposes it.
			timer.Enabled = true;

			// 合計時間に達したら処理を停める
			if(frameCount >= totalFrames) {
				Finish();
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

			// アニメーションの準備をする
			animation.Initialize(pictureBox, startImage, endImage, totalFrames, FrameInterval, Distance);

			// 切り替わりアニメーションを開始する
			timer.Enabled = true;
		}

		/// <summary>
		/// アニメーションを停止する
		/// </summary>
		public void Finish() {
			// アニメーションを停止する
			timer.Enabled = false;
			timer.Dispose();
			timer = null;

			// 切り替えの回数をリセットしておく
			frameCount = 0;

			// イメージを破棄する
			if(disposeImages && pictureBox.Image != null) { pictureBox.Image.Dispose(); }
			if(disposeImages && pictureBox.BackgroundImage != null) { pictureBox.BackgroundImage.Dispose(); }
			startImage.Dispose();

			// ピクチャーボックスの表示を終わりの画像にする
			pictureBox.Image = endImage;

			// 後始末をする
			animation.Reset();

			// 切り替え完全終了時の処理
			if(finished != null) {
				finished(pictureBox, null);
			}

			// ガベージコレクションを追加
			GC.Collect();
			GC.WaitForPendingFinalizers();

			// Set only after the callback, so IsFinished still reports false while the finished
			// handler runs.
			isFinished = true;
		}

		/// <summary>
		/// 強制停止
		/// </summary>
		public void Pause() {
			// After Finish the timer is null, so a late Pause or Resume does nothing.
			if(timer == null) { return; }
			timer.Enabled = false;
		}

		/// <summary>
		/// アニメーション停止の解除
		/// </summary>
		public void Resume() {
			if(timer == null) { return; }
			timer.Enabled = true;
		}
	}
}
