/*
 * Plays a transition when one control's content is replaced by another. The constructor captures
 * the old content as an image and lays a PictureBox over the control in its parent. It then swaps
 * in the new content and captures that as a second image. After that it starts a Forms Timer. Each
 * tick draws the old image over a copy of the new one, advancing along a decelerating curve until
 * a size or time limit is reached. Finish then runs onEnd and disposes the timer, both images, the
 * last Graphics and the PictureBox, so it must run only once.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace App.Controls;

public class ImageSlideEffect
{
	//アニメーションの種類
	public enum Style
	{
		ROTATE,//回転しながらコントロールの幅増加
	}
	//現在の画面をキャプチャーした画像
	Image? asset;
	//発生させる対象になるコントロールとそれを置くコントロール
	Control? sFrom; Control? sTo; Image? asset2;
	//最初画面に対して貼り付けるPictureBox
	PictureBox? test; Timer t;
	//アニメーション実行中の経過時間と描画先
    float v; Graphics? asset3;
	//引数から変更させるフィールド（徐々に増やしていきます）
	float currentWidth;
	float acceleration;
	float end;
	float time;
	public delegate void TransitionAction(Control sender, Control from, object e);
	public delegate bool TransitionCondition(Control sender, Control from, object e);
	//コントロールを入れ替えるときに呼ぶメソッド
	public TransitionAction onStart;
	//アニメーションのイベントが終わった場合に呼ぶ予定のメソッド
	public TransitionAction onEnd;
	//開始条件
	public TransitionCondition startCondition;
	int interval = 50;// 0.05s
	float currentpro = 100;
	float acceleration2 = 100;
	public ImageSlideEffect(Control basic_info, Control sorbir,
		float attr = 1,
		TransitionAction? start = null, TransitionCondition? condition = null,
		TransitionAction? end = null,
		float current = 100f,
		float acceleration = 0.3f, Image? asset_given = null)
	{
	  //1.まず対象のコントロールをキャプチャー
		if (asset_given == null)
		{
			// The capture is taken before any content swap, so it shows the old content.
			asset = ImageExtensions.CaptureControlImage(basic_info);
		}
		else
		{
			asset = asset_given;
		}
		// The parameter names are shifted: attr scales the output, current is the target size and
		// the acceleration argument is the duration in seconds.
		this.acceleration = attr;
		time = current;
		this.end = acceleration;
		// With the defaults (current 100, duration 0.3) this gives an initial rate of 2*100/0.3 ≈
		// 666.7 and a constant rate change of -2*100/0.09 ≈ -2222.2.
		this.acceleration2 = ComputeDeviation(current, acceleration);
		currentpro = ComputeAcceleration(current, acceleration);
		onStart = start;
		onEnd = end;
		startCondition = condition;
		sFrom = basic_info;
		sTo = sorbir;
		//3.一瞬で消えるのではちょっとかっこ悪いのでPictureBoxを作成
		Control If = basic_info.Parent;
		test = new PictureBox();
		test.Width = basic_info.Width;
		test.Height = basic_info.Height;
		test.Top = basic_info.Top;
		test.Left = basic_info.Left;
		test.BackgroundImage = asset;
		test.Visible = true;
		//exe1　普通のForm内側からassetを貼り付けるとコントロール制限されるので上に
		If.Controls.Add(test);
		test.BringToFront();
		test.SizeMode = PictureBoxSizeMode.Normal;
		test.Image = asset;
		//exe2　PictureBoxの処理が終わったので２つめのコントロールをお披露目。
		if (start == null)
		{
			// Without an onStart callback, the default swap removes every child of basic_info and
			// adds sorbir in their place.
			basic_info.Controls.Clear();
			basic_info.Controls.Add(sorbir);
		}
		else
		{
			start(basic_info, sorbir, null);
		}
		//exe3　あとsorbirのPictureBoxのためのアセット画像も作っとく
		asset2 = ImageExtensions.CaptureControlImage(basic_info);
		//exe4　アニメーション用のタイマー
		t = new Timer();
		t.Interval = interval;
		t.Tick += new EventHandler(stc);
		t.Enabled = true;
	}
	//徐々に
	private void stc(object sender, EventArgs e)
	{
		// The timer stays stopped while a frame is drawn and restarts only at the end, so the
		// Finish path leaves it stopped.
		t.Enabled = false;
		if (Math.Abs(currentWidth) >= time || v >= end)
		{
			//最終的にメソッドを起動
			Finish();
			return;
		}
		// Each tick advances the clock by one interval (0.05 s), clamped so v never passes the
		// duration.
		v += interval / 1000f;
		v = Math.Min(v, end);
		// Integrating the constant negative rate gives a curve that reaches the target exactly at
		// v = end, with zero speed there: 666.7*0.3 + 0.5*0.09*(-2222.2) = 200 - 100 = 100.
		float size = acceleration2 * v + 0.5f * v * v * currentpro;
		currentWidth = this.acceleration*size;
		// Each frame draws on a fresh clone, so asset2 stays unchanged as the background.
		Image canv = (Image)asset2.Clone();
		asset3 = Graphics.FromImage(canv);
		ImageExtensions.DrawRotatedImage(asset3, asset, currentWidth,new Point(0,0));
		test.Image = canv;
		t.Enabled = true;
	}

	public static float ComputeDeviation(float pro, float time, float acceleration = 0)
	{
		// With acceleration left at 0, this returns 2*pro/time. For example, pro 100 and time 0.3
		// give about 666.7.
		float j = 2 * pro / time;
		return Math.Abs(acceleration - j);
	}

	public static float ComputeAcceleration(float pro, float time, float acceleration = 0)
	{
		float j = ComputeDeviation(pro, time, acceleration);
		// With acceleration 0, this gives -2*pro/time². For pro 100 and time 0.3 that is about
		// -2222.2.
		return (acceleration - j) / time;
	}

	public void Finish()
	{
		onEnd?.Invoke(sFrom, sTo, null);
		//PictureBox処理がすべて上がったら後始末。もうこれは消すべきだから
		t.Enabled = false;
		t.Dispose();
		asset.Dispose();
		asset2.Dispose();
		asset3.Dispose();
		test.Dispose();
	}
}
