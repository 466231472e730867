using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

// The engine's state is static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts as a fresh launch of the player: the engine reset, the scripts' static state
/// back to its first values, and a persistent data folder of its own.
/// </summary>
public abstract class Fresh : IDisposable {
	static readonly Dictionary<FieldInfo, object> firstValues = FirstValues();
	protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "book-tests", Guid.NewGuid().ToString("N"));

	static Dictionary<FieldInfo, object> FirstValues() {
		Dictionary<FieldInfo, object> values = new Dictionary<FieldInfo, object>();
		foreach (Type t in typeof(MainController).Assembly.GetTypes()) {
			if (t.ContainsGenericParameters) continue;
			RuntimeHelpers.RunClassConstructor(t.TypeHandle);
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (!f.IsLiteral && !f.IsInitOnly) values[f] = f.GetValue(null);
		}
		return values;
	}

	protected Fresh() {
		Host.Reset();
		Host.persistentDataPath = dataPath;
		foreach (KeyValuePair<FieldInfo, object> v in firstValues) v.Key.SetValue(null, v.Value);
	}

	public virtual void Dispose() {
		if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
		Assert.Empty(Host.exceptions);
	}
}
