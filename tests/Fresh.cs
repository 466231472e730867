using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using UnityEngine;
using Xunit;

// The engine's state is static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts as a fresh launch of the player: the engine reset, the scripts' static state
/// back to its first values, and a persistent data folder of its own.
/// </summary>
public abstract class Fresh : IDisposable {
	protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "book-tests", Guid.NewGuid().ToString("N"));

	protected Fresh() {
		Host.Reset();
		Host.persistentDataPath = dataPath;
		foreach (Type t in typeof(MainController).Assembly.GetTypes()) {
			if (t.ContainsGenericParameters) continue;
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, null);
			if (t.TypeInitializer != null) Rerun(t.TypeInitializer);
		}
	}

	/// <summary>Runs a type initializer again; ConstructorInfo.Invoke does nothing once the type is initialised (.NET 10).</summary>
	static void Rerun(ConstructorInfo initializer) {
		DynamicMethod m = new DynamicMethod("rerun", null, Type.EmptyTypes, initializer.Module, true);
		ILGenerator il = m.GetILGenerator();
		il.Emit(OpCodes.Call, initializer);
		il.Emit(OpCodes.Ret);
		m.Invoke(null, null);
	}

	public virtual void Dispose() {
		Assert.Empty(Host.exceptions);
	}
}
