// Stand-in for the Opencoding touch console's command system (namespace Opencoding.CommandHandlerSystem): a real
// command registry. RegisterCommandHandler records a handler under its method name; ExecuteCommand splits a typed
// line ("ChangeLogLevel Root Debug"), converts each argument to the handler's parameter type and invokes it.
// An unknown command, a wrong argument or a failing handler is reported with Debug.LogWarning, never thrown.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace Opencoding.CommandHandlerSystem {
	[AttributeUsage(AttributeTargets.Method)]
	public class CommandHandlerAttribute : Attribute {
		public string Description { get; set; }
	}

	[AttributeUsage(AttributeTargets.Parameter)]
	public class AutocompleteAttribute : Attribute {
		public Type Type { get; private set; }
		public string MethodName { get; private set; }

		public AutocompleteAttribute(Type type, string methodName) {
			Type = type;
			MethodName = methodName;
		}
	}

	public static class CommandHandlers {
		private static readonly Dictionary<string, Delegate> _handlers = new Dictionary<string, Delegate>(StringComparer.OrdinalIgnoreCase);

		public static void RegisterCommandHandler<T>(Action<T> handler) {
			_handlers[handler.Method.Name] = handler;
		}

		public static void RegisterCommandHandler<T1, T2>(Action<T1, T2> handler) {
			_handlers[handler.Method.Name] = handler;
		}

		/// <summary>
		/// Runs one typed line: the command name, then one argument per parameter (double quotes keep spaces in an
		/// argument). Strings are taken as typed, enums by name (any case), bools and numbers parsed invariantly.
		/// Returns whether the handler ran to its end.
		/// </summary>
		public static bool ExecuteCommand(string line) {
			List<string> words = Split(line ?? string.Empty);
			if (words.Count == 0) return false;
			Delegate handler;
			if (!_handlers.TryGetValue(words[0], out handler)) {
				Debug.LogWarning("Unknown command: " + words[0]);
				return false;
			}
			ParameterInfo[] parameters = handler.Method.GetParameters();
			if (words.Count - 1 != parameters.Length) {
				Debug.LogWarning("Usage: " + handler.Method.Name + " " + string.Join(" ", Array.ConvertAll(parameters, p => "<" + p.Name + ">")));
				return false;
			}
			object[] args = new object[parameters.Length];
			for (int i = 0; i < parameters.Length; i++) {
				if (!TryConvert(words[i + 1], parameters[i].ParameterType, out args[i])) {
					Debug.LogWarning("Bad value for " + parameters[i].Name + " (" + parameters[i].ParameterType.Name + "): " + words[i + 1]);
					return false;
				}
			}
			try {
				handler.DynamicInvoke(args);
				return true;
			} catch (TargetInvocationException e) {
				Debug.LogWarning("Command " + handler.Method.Name + " failed: " + e.InnerException);
				return false;
			}
		}

		private static List<string> Split(string line) {
			List<string> words = new List<string>();
			StringBuilder word = null;
			bool quoted = false;
			foreach (char c in line) {
				if (c == '"') {
					quoted = !quoted;
					if (word == null) word = new StringBuilder();
				} else if (char.IsWhiteSpace(c) && !quoted) {
					if (word != null) words.Add(word.ToString());
					word = null;
				} else {
					if (word == null) word = new StringBuilder();
					word.Append(c);
				}
			}
			if (word != null) words.Add(word.ToString());
			return words;
		}

		private static bool TryConvert(string text, Type type, out object value) {
			value = null;
			if (type == typeof(string)) {
				value = text;
				return true;
			}
			if (type.IsEnum) {
				return Enum.TryParse(type, text, true, out value) && Enum.IsDefined(type, value);
			}
			if (type == typeof(bool)) {
				bool flag;
				if (!bool.TryParse(text, out flag)) return false;
				value = flag;
				return true;
			}
			try {
				value = Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
				return true;
			} catch (Exception e) when (e is FormatException || e is OverflowException || e is InvalidCastException) {
				return false;
			}
		}
	}
}
