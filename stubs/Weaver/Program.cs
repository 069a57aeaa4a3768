// Stand-in for Fusion's weaver, as a build step: after the scripts' assembly compiles, every [Rpc]
// method first asks NetworkBehaviour.IsRpcTarget(method, targets, args) and returns at once when
// this peer is not a target. A method that already asks is left alone, so weaving twice changes
// nothing. Usage: Weaver <assembly> <Stubs.dll>
using System.IO;
using System.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Cecil.Rocks;

var resolver = new DefaultAssemblyResolver();
resolver.AddSearchDirectory(Path.GetDirectoryName(args[1]));
var readSymbols = File.Exists(Path.ChangeExtension(args[0], ".pdb"));
using var assembly = AssemblyDefinition.ReadAssembly(args[0],
    new ReaderParameters { ReadWrite = true, AssemblyResolver = resolver, ReadSymbols = readSymbols });
var module = assembly.MainModule;
var behaviour = module.GetTypeReferences().FirstOrDefault(t => t.FullName == "Fusion.NetworkBehaviour");
if (behaviour == null) return;
var gate = new MethodReference("IsRpcTarget", module.TypeSystem.Boolean, behaviour) { HasThis = true };
gate.Parameters.Add(new ParameterDefinition(module.TypeSystem.String));
gate.Parameters.Add(new ParameterDefinition(module.TypeSystem.Int32));
gate.Parameters.Add(new ParameterDefinition(new ArrayType(module.TypeSystem.Object)));

var woven = 0;
foreach (var method in module.GetTypes().SelectMany(t => t.Methods))
{
    var rpc = method.CustomAttributes.FirstOrDefault(a => a.AttributeType.FullName == "Fusion.RpcAttribute");
    if (rpc == null || method.Body.Instructions.Any(i => i.Operand is MethodReference m && m.Name == gate.Name))
        continue;
    method.Body.SimplifyMacros();
    var il = method.Body.GetILProcessor();
    var first = method.Body.Instructions[0];
    var code = new[]
    {
        il.Create(OpCodes.Ldarg_0),
        il.Create(OpCodes.Ldstr, method.Name),
        il.Create(OpCodes.Ldc_I4, (int)rpc.ConstructorArguments[1].Value),
        il.Create(OpCodes.Ldc_I4, method.Parameters.Count),
        il.Create(OpCodes.Newarr, module.TypeSystem.Object),
    }.ToList();
    foreach (var p in method.Parameters)
    {
        code.Add(il.Create(OpCodes.Dup));
        code.Add(il.Create(OpCodes.Ldc_I4, p.Index));
        code.Add(il.Create(OpCodes.Ldarg, p));
        if (p.ParameterType.IsValueType || p.ParameterType.IsPrimitive) code.Add(il.Create(OpCodes.Box, p.ParameterType));
        code.Add(il.Create(OpCodes.Stelem_Ref));
    }
    // Fusion's own weaver also turns an [Rpc] call into a message sent to the other peers; this
    // stub adds no sending, only this local check and early return.
    code.Add(il.Create(OpCodes.Call, gate));
    code.Add(il.Create(OpCodes.Brtrue, first));
    code.Add(il.Create(OpCodes.Ret));
    foreach (var instruction in code) il.InsertBefore(first, instruction);
    method.Body.OptimizeMacros();
    woven++;
}
if (woven > 0) assembly.Write(new WriterParameters { WriteSymbols = readSymbols });
