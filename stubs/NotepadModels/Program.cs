// Stand-in for the notepad's handwriting recogniser: its encoder and decoder weights, which
// AiChat.Recognizer opens with ONNX Runtime from AppState.ReportFolderPath, are not to be had here.
// This program writes two tiny ONNX models with the input names (the string-table tokens of the
// accessors Recognizer passes), shapes and types Recognizer uses, whose outputs are computed from
// their inputs:
//   ZenteVia.lnk, the encoder: EncoderInputName float [1, height, width, 1] -> float [1, 1], the
//     image's mean value, i.e. its ink coverage (ImageProcessor brings the background to 0);
//   instru.lnk, the decoder: DecoderMemoryName (that memory) and DecoderTokensName int32 [1, n]
//     -> logits float [1, n, V]; after the start token 1 the greatest is the id of the coverage's
//     band, 3 + floor(coverage * (V - 3)) (at most V - 1), after any other token the end token 2.
// V is one more than the largest id of the configuration's vocabulary (VocabularyKey).
// Usage (src/Data/make-data.sh): dotnet run --project stubs/NotepadModels -- CONFIG OUTDIR
using Onnx;
using System.IO;
using System.Linq;
using System.Text.Json;

static class Program
{
    const int FloatType = (int)TensorProto.Types.DataType.Float;
    const int IntType = (int)TensorProto.Types.DataType.Int32;

    static void Main(string[] args)
    {
        JsonElement vocabulary = JsonDocument.Parse(File.ReadAllText(args[0])).RootElement.GetProperty("VocabularyKey");
        int size = vocabulary.EnumerateObject().Max(pair => pair.Value.GetInt32()) + 1;

        var encoder = new GraphProto { Name = "encoder" };
        encoder.Input.Add(Value("EncoderInputName", FloatType, "batch", "height", "width", 1));
        encoder.Output.Add(Value("memory", FloatType, "batch", 1));
        var mean = Node("ReduceMean", "memory", "EncoderInputName");
        mean.Attribute.Add(new AttributeProto { Name = "axes", Type = AttributeProto.Types.AttributeType.Ints, Ints = { 1, 2 } });
        mean.Attribute.Add(new AttributeProto { Name = "keepdims", Type = AttributeProto.Types.AttributeType.Int, I = 0 });
        encoder.Node.Add(mean);
        Save(encoder, Path.Combine(args[1], "ZenteVia.lnk"));

        var decoder = new GraphProto { Name = "decoder" };
        decoder.Input.Add(Value("DecoderMemoryName", FloatType, "batch", 1));
        decoder.Input.Add(Value("DecoderTokensName", IntType, "batch", "length"));
        decoder.Output.Add(Value("logits", FloatType, "batch", "length", size));
        decoder.Initializer.Add(Floats("bands", size - 3));
        decoder.Initializer.Add(Floats("first", 3));
        decoder.Initializer.Add(Floats("last", size - 1));
        decoder.Initializer.Add(Floats("end", 2));
        decoder.Initializer.Add(new TensorProto { Name = "start", DataType = IntType, Int32Data = { 1 } });
        decoder.Initializer.Add(new TensorProto { Name = "axis", DataType = (int)TensorProto.Types.DataType.Int64, Dims = { 1 }, Int64Data = { 2 } });
        TensorProto ids = Floats("ids", Enumerable.Range(0, size).Select(id => (float)id).ToArray());
        ids.Dims.Add(size);
        decoder.Initializer.Add(ids);
        decoder.Node.Add(Node("Mul", "scaled", "DecoderMemoryName", "bands"));
        decoder.Node.Add(Node("Floor", "band", "scaled"));
        decoder.Node.Add(Node("Add", "shifted", "band", "first"));
        decoder.Node.Add(Node("Min", "content", "shifted", "last"));
        decoder.Node.Add(Node("Equal", "afterStart", "DecoderTokensName", "start"));
        decoder.Node.Add(Node("Where", "next", "afterStart", "content", "end"));
        decoder.Node.Add(Node("Unsqueeze", "column", "next", "axis"));
        decoder.Node.Add(Node("Sub", "distance", "column", "ids"));
        decoder.Node.Add(Node("Abs", "absolute", "distance"));
        decoder.Node.Add(Node("Neg", "logits", "absolute"));
        Save(decoder, Path.Combine(args[1], "instru.lnk"));
    }

    static ValueInfoProto Value(string name, int type, params object[] dims)
    {
        var shape = new TensorShapeProto();
        foreach (object dim in dims)
        {
            shape.Dim.Add(dim is int value ? new TensorShapeProto.Types.Dimension { DimValue = value } : new TensorShapeProto.Types.Dimension { DimParam = (string)dim });
        }
        return new ValueInfoProto { Name = name, Type = new TypeProto { TensorType = new TypeProto.Types.Tensor { ElemType = type, Shape = shape } } };
    }

    static TensorProto Floats(string name, params float[] values) => new TensorProto { Name = name, DataType = FloatType, FloatData = { values } };

    static NodeProto Node(string op, string output, params string[] inputs) => new NodeProto { OpType = op, Output = { output }, Input = { inputs } };

    static void Save(GraphProto graph, string path)
    {
        var model = new ModelProto { IrVersion = 8, ProducerName = "NotepadModels", Graph = graph };
        model.OpsetImport.Add(new OperatorSetIdProto { Version = 13 });
        model.WriteToFile(path);
    }
}
