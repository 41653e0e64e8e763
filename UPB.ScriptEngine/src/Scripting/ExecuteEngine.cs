/*
 * Runs a script line by line on a thread-pool thread. The constructor loads the working copy of
 * the script, keeping only non-empty lines that do not start with "#", and registers temporary
 * environment variables. ExecuteCore binds this engine to every command provider, then parses each
 * line, looks up its handler through EngineManager and calls it, stopping when a handler sets
 * IsTerminateRequest or anything throws. Handlers read arguments through ParseVariables and may
 * move ExecutePosition to jump. Afterwards the providers are unbound, and the package, the entry
 * and the temporary variables are cleared.
 */
using System;
using System.Collections.Generic;
using System.FSLib;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using FSLib.Windows.Forms;
using UniversalPackageBuilder3;
using UniversalPackageBuilder3.Processor;
using System.IO;
using System.Threading;

namespace UPB.ScriptEngine.Scripting
{
	/// <summary>
	/// 自动脚本执行引擎
	/// </summary>
	public class ExecuteEngine
	{
		/// <summary>
		/// 初始化新的实例。
		/// </summary>
		/// <param name="scriptPath">执行的脚本的路径</param>
		/// <param name="workingScriptPath">脚本文件的相对工作目录</param>
		/// <exception cref="System.IO.FileNotFoundException">workingScriptPath 指向的文件不存在</exception>
		/// <exception cref="ArgumentNullException">参数 workingScriptPath 为空或 null。</exception>
		public ExecuteEngine(string scriptPath, string workingScriptPath)
		{
			_scriptPath = scriptPath;
			ScriptLocation = Path.GetDirectoryName(scriptPath);
			WorkingScriptPath = workingScriptPath;
			// Lines are read from the working copy, not from scriptPath. A comment must have "#"
			// in its first column, and the lines kept here are what ExecutePosition and jump
			// offsets count.
			_source = File.ReadAllLines(WorkingScriptPath, Encoding.UTF8).Where(s => !s.IsNullOrEmpty() && !s.StartsWith("#")).ToArray();
			_variableStack = new Stack<string>();

			// 注册脚本相关的环境变量
			HostingEnvironment.RegisterTmpEnvironmentVar("scriptPath", ScriptLocation);
			// Both variables describe the original script: scriptPath holds its folder and
			// scriptFileName its name without extension.
			HostingEnvironment.RegisterTmpEnvironmentVar("scriptFileName", Path.GetFileNameWithoutExtension(scriptPath));
		}

		private Stack<string> _variableStack;
		private string[] _source;
		private string _scriptPath;
		private string _workingScriptLocation;

		/// <summary>
		/// 获取当前执行的脚本的位置路径
		/// </summary>
		public string ScriptPath
		{
			get { return _scriptPath; }
		}

		/// <summary>
		///  获取当前执行的脚本所在的路径
		/// </summary>
		public string ScriptLocation { get; private set; }

		/// <summary>
		/// 获取或设置工作在当前目录下的脚本的相对路径
		/// </summary>
		/// <returns>当前目录下工作副本的路径</returns>
		public string WorkingScriptPath { get; set; }

		/// <summary>
		/// 获取工作的脚本所在的路径
		/// </summary>
		public string WorkingScriptLocation
		{
			// Cached on first read, so setting WorkingScriptPath afterwards does not change this
			// value.
			get { return _workingScriptLocation ?? (_workingScriptLocation = Path.GetDirectoryName(WorkingScriptPath)); }
		}

		/// <summary>
		/// 获取或设置当前脚本是否需要立即终止
		/// </summary>
		public bool IsTerminateRequest { get; set; }

		public IPackage Package
		{
			get;
			set;
		}

		public IPackageEntry PackageEntry
		{
			get;
			set;
		}

		private int _executePosition;

		/// <summary>
		/// 获取或设置脚本当前执行的位置
		/// </summary>
		public int ExecutePosition
		{
			get { return _executePosition; }
			set { _executePosition = value; }
		}

		/// <summary>
		/// 获取变量栈
		/// </summary>
		public Stack<string> VariableStack
		{
			get { return _variableStack; }
		}

		/// <summary>
		/// 开始执行脚本
		/// </summary>
		public void Execute()
		{
			// Returns at once. Commands run on a pool thread, so providers reach dialogs and the
			// package through UiInvoke.
			ThreadPool.QueueUserWorkItem(BeginExecute);
		}

		private void BeginExecute(object state)
		{
			MainForm.Logger.LogStartInformation("开始执行脚本...");
			Application.DoEvents();

			// 开始执行脚本代码
			ExecuteCore();

			// 清理资源
			EngineManager.ResetAction();
			Package = null;
			PackageEntry = null;
			// 注销所有临时环境变量
			HostingEnvironment.ResetTmpEnvironment();
			MainForm.Logger.LogStopInformation("脚本已经执行完毕。");
		}

		private void ExecuteCore()
		{
			// 将引擎实例绑定到提供引擎命令的对象
			EngineManager.BindEngine(this);
			_executePosition = 0;
			while (_executePosition < _source.Length)
			{
				// Incremented before the handler runs, so handlers see the index of the next line
				// and offsets added to it are relative to that line.
				string line = _source[_executePosition++];

				if (line.IsNullOrEmpty())
				{
					continue;
				}

				try
				{
					string[] segment = CommandLine.ParseCommandLine(line);

					KeyValuePair<ActionBase, Action>? action = EngineManager.GetAction(segment[0]);

					if (action == null)
					{
						throw new InvalidOperationException("未知的命令 - " + segment[0]);
					}

					// Handler instances are shared, so the segment is set on the provider just
					// before its delegate runs.
					action.Value.Key.SourceSegment = segment;
					action.Value.Value();

					if (IsTerminateRequest)
					{
						break;
					}
				}
				catch (Exception ex)
				{
					string errorMessage = "脚本执行错误：" + ex.Message;
					// Any failure, including an unknown command or an empty variable stack, shows
					// this message and ends the run; the cleanup in BeginExecute still follows.
					FunctionalForm.Error(errorMessage + "\r\n\r\n脚本执行已中止。");
					MainForm.Logger.LogBlockInformation(errorMessage);
					break;
				}
			}
		}

		private static readonly Regex _variableReg = new Regex(@"\{(\d+)\}", RegexOptions.IgnoreCase);
		public string ParseVariables(string line)
		{
			line = HostingEnvironment.ExpandEnvironmentVar(line);
			Match[] result = _variableReg.Matches(line).Cast<Match>().ToArray();
			if (result.Length > 0)
			{
				// {0} is the top of the stack: after Push a and Push b, "x{1}y{0}" pops b and then
				// a, giving "xayb". indexMax + 1 values are popped even when lower indices are
				// unused, so "{2}" alone pops three.
				int indexMax = result.Select(s => s.Groups[1].Value.ToInt32()).Max();
				object[] param = new object[indexMax + 1];

				for (int i = 0; i < param.Length; i++)
				{
					if (_variableStack.Count == 0)
					{
						throw new ApplicationException("尝试弹出变量时出错——变量栈已空。");
					}
					param[i] = _variableStack.Pop();
				}
				// Format runs only when a placeholder matched, and then any other brace in the
				// line must be doubled or Format throws.
				line = string.Format(line, param);
			}
			return line;
		}
	}
}
