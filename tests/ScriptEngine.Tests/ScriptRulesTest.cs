/*
 * Checks the engine's basic rules in the running program: placeholder substitution from the
 * variable stack, jumps by Goto and by MessageBox answers, empty parameters, and case-insensitive
 * command lookup in EngineManager, including what a second registration does.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using UPB.ScriptEngine.Scripting;
using Xunit;

namespace ScriptEngine.Tests
{
    /// <summary>The rules the scripts rest on: variables, jumps, parameters and command names.</summary>
    [Collection("program")]
    public class ScriptRulesTest
    {
        /// <summary>
        /// Builds an engine over an empty script file; it is never run, only used to call
        /// ParseVariables.
        /// </summary>
        private static ExecuteEngine NewEngine()
        {
            var script = Path.Combine(App.MakeFiles("s.txt", ""), "s.txt");
            return new ExecuteEngine(script, script);
        }

        [Fact]
        public void PlaceholdersTakeValuesFromTopOfStack()
        {
            var engine = NewEngine();
            engine.VariableStack.Push("a");
            engine.VariableStack.Push("b");
            engine.VariableStack.Push("c");
            // As many values are popped as the highest index plus one, the top one going to {0}.
            Assert.Equal("c-b", engine.ParseVariables("{0}-{1}"));
            Assert.Equal(new[] { "a" }, engine.VariableStack.ToArray());
        }

        [Fact]
        public void PlaceholderOnEmptyStackFails()
        {
            var engine = NewEngine();
            engine.VariableStack.Push("a");
            // {1} needs two values but the stack holds one, so parsing throws.
            Assert.Throws<ApplicationException>(() => engine.ParseVariables("{1}"));
        }

        /// <summary>
        /// Goto 1 skips Push "a", while the comment and the blank line are not counted. MessageBox
        /// with 1 2 skips one command on Yes and two on No. Without the numbers, Yes leaves the
        /// stack empty. A bare Push pushes an empty value.
        /// </summary>
        [Theory]
        [InlineData("Goto 1|# 注释||Push \"a\"|Push \"b\"", DialogResult.OK, "b")]
        [InlineData("MessageBox \"q\" \"question\" 1 2|Push \"a\"|Push \"b\"|Push \"c\"", DialogResult.Yes, "b,c")]
        [InlineData("MessageBox \"q\" \"question\" 1 2|Push \"a\"|Push \"b\"|Push \"c\"", DialogResult.No, "c")]
        [InlineData("MessageBox \"q\" \"question\"|Push \"a\"", DialogResult.Yes, "")]
        [InlineData("Push|Push \"x\"", DialogResult.OK, ",x")]
        public void JumpsAndParametersDecideWhatRuns(string lines, DialogResult answer, string stack)
        {
            // App.Answer is static, so the value set here stays for later tests; the timer applies
            // it to every modal dialog.
            App.Answer = answer;
            var engine = App.Run(App.MakeFiles(), lines);
            // The stack is reversed so the values read in push order.
            Assert.Equal(stack, string.Join(",", engine.VariableStack.Reverse()));
        }

        [Fact]
        public void CommandNamesIgnoreCaseAndFirstRegistrationWins()
        {
            // GetAction gives a pair whose Key is the registered action; the same instance comes
            // back for "PUSH".
            var push = EngineManager.GetAction("Push").Value.Key;
            Assert.Same(push, EngineManager.GetAction("PUSH").Value.Key);
            Assert.Null(EngineManager.GetAction("NoSuchCommand"));

            // Loading the providers again registers every name a second time with new instances;
            // the first registrations stay.
            EngineManager.InitializeAction();
            // The old instance is no longer in AllEngines, yet lookup by name still returns it.
            Assert.DoesNotContain(push, EngineManager.AllEngines);
            Assert.Same(push, EngineManager.GetAction("push").Value.Key);
        }
    }
}
