/*
 * Runs text recognition on a bitmap with an ONNX encoder and decoder, using ImageProcessor for
 * preprocessing and token decoding. Recognize preprocesses the image, unless rawInput asks for
 * direct grayscale conversion, then calls RunDecoder for greedy decoding and joins the resulting
 * tokens. The encoder output is reused as memory for every decoder step, and the decoder is fed
 * the growing token list each time.
 */
using Microsoft.ML.OnnxRuntime;
using Microsoft.ML.OnnxRuntime.Tensors;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace AiChat
{
	class Recognizer
	{
		private ImageProcessor processor;
		private InferenceSession encoder;
		private InferenceSession decoder;
		public Recognizer(string configJson, string encoderPath, string decoderPath)
		{
			this.processor = new ImageProcessor(configJson);
			this.encoder = new InferenceSession(encoderPath);
			this.decoder = new InferenceSession(decoderPath);
		}
		public int GetInputWidth()
		{
			return this.processor.InputSize[1];
		}
		public int GetInputHeight()
		{
			return this.processor.InputSize[0];
		}
		/// <summary>
		/// Disposes the bitmap after decoding, so the caller must not use it afterwards.
		/// </summary>
		public string Recognize(Bitmap image, bool rawInput = false)
		{
			float[][][] input = rawInput ? ImageProcessor.ToGrayscaleTensor(image, false) : processor.PreprocessImage(image);
			int[] tokenIds = RunDecoder(input).ToArray();
			image.Dispose();
			return processor.JoinTokens(tokenIds, App.StringTable.GetString49());
		}
		/// <summary>
		/// Runs Recognize on a thread-pool task and passes the text to the callback when it
		/// finishes; the callback is skipped when null.
		/// </summary>
		public async void RecognizeAsync(Bitmap image, Action<string> callback, bool rawInput = false)
		{
			string result = await System.Threading.Tasks.Task.Run(() =>
				Recognize(image, rawInput)
			);
			callback?.Invoke(result);
		}
		public List<int> RunDecoder(float[][][] input)
		{
			// Wrapping the [height][width][1] input gives a tensor of shape [1, height, width, 1].
			DenseTensor<float> inputTensor = TensorConverter.ToTensor(new float[][][][] { input });
			List<NamedOnnxValue> encoderInputs = new List<NamedOnnxValue>
			{
				NamedOnnxValue.CreateFromTensor(App.StringTable.EncoderInputName(), inputTensor)
			};
			var encoderResults = encoder.Run(encoderInputs);
			var encoderOutput = encoderResults.First();
			Tensor<float> memory = encoderOutput.AsTensor<float>();
			// Decoding starts from id 1, the same value as the default StartTokenId; the start id
			// is not copied into the result.
			List<int> tokens = new List<int> { 1 };
			List<int> result = new List<int>();
			// The encoder output is copied into a managed tensor before its results are disposed,
			// because disposing releases the output buffers that memory refers to.
			var memoryTensor = new DenseTensor<float>(memory.ToArray(), memory.Dimensions);
			encoderResults.Dispose();

			for (int step = 0; step < this.processor.MaxDecodeSteps; step++)
			{
				var tokenTensor = new DenseTensor<int>(new[] { 1, tokens.Count }, false);
				for (int j = 0; j < tokens.Count; j++)
				{
					tokenTensor[0, j] = tokens[j];
				}
				var decoderInputs = new List<NamedOnnxValue>
				{
					NamedOnnxValue.CreateFromTensor(App.StringTable.DecoderMemoryName(), memoryTensor),
					NamedOnnxValue.CreateFromTensor(App.StringTable.DecoderTokensName(), tokenTensor)
				};
				var decoderResults = decoder.Run(decoderInputs);
				var decoderOutput = decoderResults.First();
				Tensor<float> logits = decoderOutput.AsTensor<float>();
				float[] allLogits = logits.ToArray();
				var dims = logits.Dimensions;
				// The logits are flattened, so the last vocabulary-sized block holds the scores
				// for the newest position, and only that block is copied.
				float[] lastLogits = new float[dims[dims.Length - 1]];
				Array.Copy(allLogits, allLogits.Length - lastLogits.Length, lastLogits, 0, lastLogits.Length);
				decoderResults.Dispose();
				// Greedy choice of the highest score; decoding ends on the end id, which is not
				// added, or after MaxDecodeSteps steps.
				int next = Array.IndexOf(lastLogits, lastLogits.Max());
				if (next == processor.EndTokenId)
				{
					break;
				}
				result.Add(next);
				tokens.Add(next);
			}
			return result;
		}
	}
}
