// Starts the game through the host's code in a fresh load context, so each test has its own engine and game statics.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;

// One game at a time: parallel games slow each other past what the tests' waits allow, and settings are the process's.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public sealed class GameRun : IDisposable
{
	readonly AssemblyLoadContext m_context;
	readonly object m_host;
	readonly string m_data_dir;

	// before_start runs in the run's context before the start, as a test's own setup (e.g. a setting the command line would give).
	public GameRun(string data_dir = null, Action<GameRun> before_start = null)
	{
		m_data_dir = data_dir ?? Path.Combine(Path.GetTempPath(), "tycoon-test-" + Guid.NewGuid().ToString("N"));
		m_context = new GameContext();
		Type host_type = m_context.LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, "Host.dll")).GetType("GameHost");
		m_host = Activator.CreateInstance(host_type, m_data_dir);
		before_start?.Invoke(this);
		Started = (string)host_type.GetMethod("start").Invoke(m_host, null);
	}

	public string Started { get; }
	public string DataDir { get { return m_data_dir; } }

	public string run(params string[] lines)
	{
		string output = "";
		foreach (string line in lines)
		{
			string printed = (string)m_host.GetType().GetMethod("command").Invoke(m_host, new object[] { line });
			// A command the host answers with an error fails the test.
			if (printed.StartsWith("error:"))
			{
				throw new InvalidOperationException(line + " -> " + printed);
			}
			output += printed;
		}
		return output;
	}

	// A static of the game's or a stand-in's, as a test's own call sets it.
	public void set_static(string assembly, string type, string member, object value)
	{
		Type t = load(assembly).GetType(type, true);
		PropertyInfo property = t.GetProperty(member, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
		if (property != null)
		{
			property.SetValue(null, value);
			return;
		}
		t.GetField(member, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
	}

	public object get_static(string assembly, string type, string member)
	{
		Type t = load(assembly).GetType(type, true);
		PropertyInfo property = t.GetProperty(member, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
		return property != null ? property.GetValue(null) : t.GetField(member, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
	}

	// A static method of the game's or a stand-in's (the overload with that many arguments), as a test's own call.
	public object call_static(string assembly, string type, string method, params object[] args)
	{
		foreach (MethodInfo m in load(assembly).GetType(type, true).GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static))
		{
			if (m.Name == method && m.GetParameters().Length == args.Length)
			{
				return m.Invoke(null, args);
			}
		}
		throw new MissingMethodException(type, method);
	}

	Assembly load(string name)
	{
		return m_context.LoadFromAssemblyName(new AssemblyName(name));
	}

	public void Dispose()
	{
		run("quit");
	}

	sealed class GameContext : AssemblyLoadContext
	{
		public GameContext() : base(isCollectible: true)
		{
		}

		protected override Assembly Load(AssemblyName name)
		{
			string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
			return File.Exists(path) && name.Name != "xunit.core" && !name.Name.StartsWith("System") && !name.Name.StartsWith("Microsoft")
				? LoadFromAssemblyPath(path) : null;
		}
	}
}
