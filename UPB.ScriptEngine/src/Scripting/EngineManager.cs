/*
 * Builds the table that maps script command names to handlers. InitializeAction creates one
 * instance of each concrete class deriving directly from ActionBase, then compiles each of its
 * Action-marked methods into a parameterless delegate bound to that instance. ExecuteEngine looks
 * commands up through GetAction, attaches itself to every handler instance with BindEngine before
 * running, and detaches with ResetAction afterwards, so only one engine is bound at a time.
 */
using System;
using System.Collections.Generic;
using System.FSLib;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using UniversalPackageBuilder3.Processor;

namespace UPB.ScriptEngine.Scripting
{
    public class EngineManager
    {
        public static void InitializeAction()
        {
            AllEngines = new List<ActionBase>();
            // The BaseType test accepts only direct subclasses, so a class deriving from another
            // provider is not loaded.
            ProcessorManager.AllTypes
                .Where(s => s.IsClass && !s.IsAbstract && s.BaseType == typeof(ActionBase)).ForEach(LoadAction);
        }

        private static void LoadAction(Type type)
        {
            MethodInfo[] methods = type.GetMethods(BindingFlags.Instance | BindingFlags.Public);
            var processor = Activator.CreateInstance(type) as ActionBase;
            ConstantExpression objExpr = Expression.Constant(processor, type);
            AllEngines.Add(processor);
            foreach (MethodInfo method in methods)
            {
                ActionAttribute[] attributes = method.GetCustomerAttributes<ActionAttribute>();
                if (attributes.Length == 0)
                {
                    continue;
                }
                // The expression calls the method on this fixed instance, so the compiled Action
                // takes no arguments and every command of one provider shares its Engine and
                // SourceSegment.
                MethodCallExpression call = Expression.Call(objExpr, method);
                var actionDelegate = Expression.Lambda<Action>(call).Compile();
                foreach (string actionName in attributes.Select(attribute => attribute.ActionName))
                {
                    // Names compare case-insensitively, and a name already present keeps its first
                    // handler, so a later provider with the same command name is ignored.
                    if (!_actionMap.ContainsKey(actionName))
                    {
                        _actionMap.Add(actionName, new KeyValuePair<ActionBase, Action>(processor, actionDelegate));
                    }
                }
            }
        }

        /// <summary>
        /// 获取引擎的命令与处理实例的对应映射，键为引擎命令，值为对应的引擎实例及其Action方法代理
        /// </summary>
        static readonly Dictionary<string, KeyValuePair<ActionBase, Action>> _actionMap =
            new Dictionary<string, KeyValuePair<ActionBase, Action>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// 获取当前程序集中所有可用的引擎命令的实例
        /// </summary>
        public static List<ActionBase> AllEngines { get; private set; }


        /// <summary>
        /// 获取给定命令名所对应的 Action 和其实例
        /// </summary>
        /// <param name="name">命令的名字</param>
        /// <returns>可作为缺省的命令处理的实例及其Action方法代理</returns>
        public static KeyValuePair<ActionBase, Action>? GetAction(string name)
        {
            if (!_actionMap.ContainsKey(name))
            {
                return null;
            }
            return _actionMap[name];
        }

        /// <summary>
        /// 释放当前引擎对象所关联的引擎对象
        /// </summary>
        public static void ResetAction()
        {
            _actionMap.Values.ForEach(s => s.Key.Engine = null);
        }

        /// <summary>
        /// 将一个引擎绑定到提供各个引擎命令的实例。如果已绑定了引擎，则自动替换为新引擎。
        /// </summary>
        /// <param name="engine">总引擎对象</param>
        public static void BindEngine(ExecuteEngine engine)
        {
            _actionMap.Values.ForEach(s => s.Key.Engine = engine);
        }

        /// <summary>
        /// 获取第一个类型为指定的类型的实例
        /// </summary>
        /// <typeparam name="T">引擎命令类型</typeparam>
        /// <returns></returns>
        public static T GetScriptInstance<T>() where T : ActionBase
        {
            // With no instance of exactly type T, FirstOrDefault yields a default pair whose Key
            // is null, so null is returned; subclasses of T are not matched.
            return (T)_actionMap.Values.FirstOrDefault(s => s.Key.GetType() == typeof(T)).Key;
        }
    }
}
