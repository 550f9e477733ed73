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
    partial class PropertyItem
    {
        private int instanceCounter;
        private string type;
        private bool isLoaded;
        private object destination;
        private string itemId;
        private bool enabled;
        private Runtime.Shared.ProjectType moduleType;
        private OptTarget target;
        private Optimization.ParameterRange parameterRange;
        private List<string> targetNames;
        private string directory;
        private string outputDirectory;
        private string file;
        private Runtime.Shared.ProgramLanguage language;
        private com.TalnoNor.Trading.util.QuickTableComparingType[] dataTypes;
        private AccountSelection.ColumnParams[] columns;
        private com.TalnoNor.Trading.controls.builder.cache.ValueConstration constraint;
        private List<string> extraNames;
        private Dictionary<string, com.TalnoNor.Trading.controls.builder.cache.CompareMode> compareModes;
    }
}
