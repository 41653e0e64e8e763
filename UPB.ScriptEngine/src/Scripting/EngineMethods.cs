/*
 * Provides the script's flow and dialog commands: message boxes, including a yes/no question that
 * can jump or stop the script, pushing and popping the variable stack, and relative jumps with
 * Goto.
 */
using System.FSLib;
using System.Windows.Forms;
using UniversalPackageBuilder3;
using UniversalPackageBuilder3.Processor;
using FSLib.Windows.Forms;

namespace UPB.ScriptEngine.Scripting
{
    public class EngineMethods : ActionBase
    {
        [Action("MessageBox")]
        public void MessageBox()
        {
            // The style is read before the content, so {n} placeholders in the style take values
            // from the stack first.
            string style = GetParam(1);
            string content = GetParam(0);
            if (style == "error")
            {
                UiInvoke(() => { FunctionalForm.Error(content); });
            }
            else if (style == "alert")
            {
                UiInvoke(() => { FunctionalForm.Stop(content); });
            }
            else if (style == "question")
            {
                // int.MinValue marks an offset that was not given, and the matching answer then
                // stops the script instead of jumping.
                int yesOffset = GetParam(2).ToInt32(int.MinValue);
                int noOffset = GetParam(3).ToInt32(int.MinValue);
                if (UiInvoke(() => FunctionalForm.Question(content, false)))
                {
                    if (yesOffset == int.MinValue)
                    {
                        Engine.IsTerminateRequest = true;
                    }
                    else
                    {
                        // The position already points past this line, so offset 0 continues
                        // normally and 2 skips the next two command lines. Comment and blank lines
                        // are not counted because the engine dropped them.
                        Engine.ExecutePosition += yesOffset;
                    }
                }
                else
                {
                    if (noOffset == int.MinValue)
                    {
                        Engine.IsTerminateRequest = true;
                    }
                    else
                    {
                        Engine.ExecutePosition += noOffset;
                    }
                }
            }
            else
            {
                UiInvoke(() => { FunctionalForm.Information(content); });
            }
        }

        [Action("If")]
        public void If()
        {
            
        }

        [Action("Push")]
        public void Push()
        {
            VariableStack.Push(GetParam(0));
        }

        [Action("Pop")]
        public void Pop()
        {
            // Stack<T>.Pop throws on an empty stack, and the engine then reports the error and
            // stops the script.
            VariableStack.Pop();
        }

        [Action("Goto")]
        public void Goto()
        {
            string line = GetParam(0);
            int offset = line.ToInt32();
            // The offset is relative, as with the question offsets: Goto 2 at command index 3
            // continues at index 6.
            Engine.ExecutePosition += offset;
        }

        public override string Name
        {
            get { return "UPB脚本引擎-引擎方法提供者"; }
        }

        public override string Description
        {
            get { return "提供在脚本中可供调用的一些系统函数"; }
        }
    }
}
