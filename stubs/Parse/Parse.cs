// Stand-in for the Parse cloud service, used as the key-code licence server. It always refuses:
// no key is ever found, and nothing is saved.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Parse {
	public class ParseObject {
		readonly Dictionary<string, object> fields = new Dictionary<string, object>();

		public static ParseQuery<ParseObject> GetQuery(string className) { return new ParseQuery<ParseObject>(); }

		public T Get<T>(string key) { return (T)fields[key]; }

		public void Increment(string key) { fields[key] = Convert.ToInt32(fields.ContainsKey(key) ? fields[key] : 0) + 1; }

		public Task SaveAsync() { return Task.FromException(new InvalidOperationException("The licence server refuses.")); }
	}

	public class ParseQuery<T> where T : ParseObject {
		public ParseQuery<T> WhereMatches(string key, string regex) { return this; }

		/// <summary>Completes with no object, whatever the key.</summary>
		public Task<T> FirstAsync() { return Task.FromResult<T>(null); }
	}
}
