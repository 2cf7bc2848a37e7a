/*
 * Converts between jagged arrays and ONNX Runtime dense tensors, and between float and Float16
 * tensors. ToTensor copies a four-level jagged array element by element into a tensor, and the
 * Float16 helpers convert the flat buffer one value at a time while keeping the shape.
 */
using Microsoft.ML.OnnxRuntime.Tensors;
using Microsoft.ML.OnnxRuntime;
using System;

namespace AiChat
{
	class TensorConverter
	{
		public static DenseTensor<T0> ToTensor<T0>(T0[][][][] data)
		{
			// Each dimension is taken from the first element at its level, so inner arrays must be
			// at least that long: a shorter one throws IndexOutOfRangeException and extra elements
			// are ignored.
			int[] dims = new int[] { data.Length, data[0].Length, data[0][0].Length, data[0][0][0].Length };
			DenseTensor<T0> tensor = new DenseTensor<T0>(dims);

			for (int n = 0; n < dims[0]; n++)
			{
				for (int c = 0; c < dims[1]; c++)
				{
					for (int h = 0; h < dims[2]; h++)
					{
						for (int w = 0; w < dims[3]; w++)
						{
							tensor[n, c, h, w] = data[n][c][h][w];
						}
					}
				}
			}
			return tensor;
		}

		private DenseTensor<Float16> ToFloat16Tensor(DenseTensor<float> tensor)
		{
			var dims = tensor.Dimensions;
			var float16Array = new Float16[tensor.Length];
			// Converts each flat-buffer value to half precision; the new tensor keeps the original
			// dimensions.
			for (int i = 0; i < tensor.Length; i++)
			{
				float16Array[i] = (Float16)tensor.Buffer.Span[i];
			}
			return new DenseTensor<Float16>(float16Array, dims);
		}

		private static DenseTensor<float> ToFloatTensor(DenseTensor<Float16> tensor)
		{
			var dims = tensor.Dimensions;
			var floatArray = new float[tensor.Length];
			for (int i = 0; i < tensor.Length; i++)
			{
				floatArray[i] = tensor.Buffer.Span[i].ToFloat();
			}
			return new DenseTensor<float>(floatArray, dims);
		}
		private static float[] ToFloatArray(Float16[] values)
		{
			var floatArray = new float[values.Length];
			for (int i = 0; i < values.Length; i++)
			{
				floatArray[i] = values[i].ToFloat();
			}
			return floatArray;
		}
	}
}
