using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Runtime.Shared;
using System.Linq;
using com.TalnoNor.Trading.controls.builder.cache;
using dd = System.Drawing;

namespace ProjectWizard
{
    using ParameterRange = Optimization.OptimizationParameter2;
    using OptimizedParameter = Bytecode.InputItem;
    using OptTarget = Optimization.OptTarget;
    partial class PropertyItem
    {
        private static int instanceCounter;
        private string itemId;
        private string propertyName;
        private object propertyValue;
        private static AccountSelection.ColumnParams[] columns;
    }

    partial class ImportScriptItem
    {
        private static int instanceCounter;
        private string itemId;
        private string file;
        private string type;
        private object destination;
        private static com.TalnoNor.Trading.util.QuickTableComparingType[] dataTypes;
        private static AccountSelection.ColumnParams[] columns;
    }

    partial class OptimizerItem
    {
        private ParameterRange parameterRange;
        private OptimizedParameter descriptor;
        private bool enabled;

        /// <summary>The script input the row stands for (given to the constructor).</summary>
        internal OptimizedParameter Descriptor
        {
            get { return descriptor; }
        }
        private static com.TalnoNor.Trading.util.QuickTableComparingType[] dataTypes;
        private static AccountSelection.ColumnParams[] columns;
    }

    partial class ConstraintItem
    {
        private com.TalnoNor.Trading.controls.builder.cache.ValueConstration constraint;
        private static List<string> targetNames;
        private List<string> extraNames;
        private static Dictionary<string, com.TalnoNor.Trading.controls.builder.cache.CompareMode> compareModes;

        /// <summary>The condition choices of a limit (">=", "<=", "==") and their compare modes.</summary>
        internal static Dictionary<string, com.TalnoNor.Trading.controls.builder.cache.CompareMode> ConditionTypes
        {
            get { return compareModes; }
        }
        private static com.TalnoNor.Trading.util.QuickTableComparingType[] dataTypes;
        private static AccountSelection.ColumnParams[] columns;
    }

    partial class TargetRow
    {
        private OptTarget target;
        private static com.TalnoNor.Trading.util.QuickTableComparingType[] dataTypes;
        private static AccountSelection.ColumnParams[] columns;
    }

    partial class NewModuleInfo
    {
        private string name;
        private string directory;
        private string outputDirectory;
        private bool isLoaded;
        private Runtime.Shared.ProgramLanguage language;
        private Runtime.Shared.ProjectType moduleType;
    }
}
