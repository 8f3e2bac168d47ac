// Stand-in for the PythonSharp interpreter library: only the machine's environment, where the
// parts register their functions, and the types of its function calls. There is no interpreter:
// the program's Python runner calls a registered function through IFunction.Apply.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PythonSharp {
	public class Machine {
		public Language.Context environment = new Language.Context();
	}
}

namespace PythonSharp.Language {
	public interface IContext {
		void SetValue(string name, object value);
		object GetValue(string name);
	}

	public class Context : IContext {
		readonly Dictionary<string, object> values = new Dictionary<string, object>();
		public void SetValue(string name, object value) => values[name] = value;
		public object GetValue(string name) => values.TryGetValue(name, out object v) ? v : null;
	}

	public interface IFunction {
		object Apply(string name, MonoBehaviour MB, IContext context, IList<object> arguments, IDictionary<string, object> namedArguments);
	}
}

namespace PythonSharp.Exceptions {
	public class TypeError : Exception {
		public TypeError(string message) : base(message) {
		}
	}
}
