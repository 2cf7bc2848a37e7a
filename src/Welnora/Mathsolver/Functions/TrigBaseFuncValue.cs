/*
 * Base for trigonometric function values: it takes its arguments from the constructor and renders
 * them in pretty form, and everything else comes from MathBaseFuncValue.
 */
using System.Collections.Generic;
using System.Linq;
using AiChat;
using App;
using App.Charts.Bars;

namespace Welnora.Mathsolver.Functions
{
    internal abstract class TrigBaseFuncValue : MathBaseFuncValue
    {
        public TrigBaseFuncValue()
        {
        }

        /// <summary>
        /// Copies the given expressions into Arguments; this is the list constructor that
        /// CreateByName and Clone call by reflection.
        /// </summary>
        public TrigBaseFuncValue(List<Expression2> values)
        {
            this.Arguments.AddRange(values);
        }

        /// <summary>
        /// True only when there is at least one argument and the first argument's string form
        /// equals one fixed table string.
        /// </summary>
        public bool HasVariableFirstArgument()
        {
            return this.Arguments.Count > 0 && this.Arguments[0].ToString().Equals(StringTable.ueq());
        }

        public override string RenderPretty(int type)
        {
            // Gets the function name the same way FunctionName does, keeping only the text after
            // the last dot, but unlike the base RenderPretty it adds no leading prefix.
            string[] funcType = GetType().Name.Split('.');
            string funcName = funcType[funcType.Length - 1].ToLower();
            funcName = funcName.Substring(0, funcName.Length - 9);
            if (Argument() != null)
            {
                funcName = funcName + StringTable.uij() + NumberFormatter.Format(Argument().RenderPretty()) + StringTable.udw();
            }
            
            if (Exponent() != null)
            {
                funcName =  funcName + StringTable.uii() + NumberFormatter.Format(Exponent().RenderPretty()) + StringTable.udw();
            }

            if (Arguments.Count == 0)
            {
                return funcName;
            }
            
            funcName = funcName + StringTable.xka() + string.Join(StringTable.GetString68(), Arguments.Select(x => x.RenderPretty())) + StringTable.xkb();
            return funcName;
        }
    }
}
