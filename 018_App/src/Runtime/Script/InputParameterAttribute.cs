/*
 * Describes one script input on a field or property: its kind, label and order, plus numeric
 * limits and choice variants. CollectInputParameters may overwrite the limits and variants through
 * the internal setters. GetInputVarDescriptor turns these settings, the member's name and its type
 * into an InputItem, so the companion attributes have to be copied in before it is called.
 */
using System;
using System.Collections;
using System.Reflection;
using Runtime.Shared;

namespace Runtime.Script
{
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public sealed class InputParameterAttribute : Attribute
	{
		private string _comment;

		public string Comment => _comment;

		private bool _customOrder;

		internal bool CustomOrder => _customOrder;

		private int _orderNumber;

		public int OrderNumber => _orderNumber;

		private double _min;

		public double Min
		{
			get
			{
				return _min;
			}
			internal set
			{
				_min = value;
			}
		}

		private double _max;

		public double Max
		{
			get
			{
				return _max;
			}
			internal set
			{
				_max = value;
			}
		}

		private int _dec;

		public int Dec
		{
			get
			{
				return _dec;
			}
			internal set
			{
				_dec = value;
			}
		}

		private double _inc;

		public double Inc
		{
			get
			{
				return _inc;
			}
			internal set
			{
				_inc = value;
			}
		}

		private object[] _variants;

		public object[] Variants
		{
			get
			{
				return _variants;
			}
			internal set
			{
				_variants = value;
			}
		}

		private InputType inputType;

		public InputType InputType => inputType;

		/// <summary>
		/// Defaults are one decimal place, a step of 1, the full int range as bounds, and no
		/// variants. Both public constructors run this first.
		/// </summary>
		internal InputParameterAttribute()
		{
			_comment = "";
			_dec = 1;
			_inc = 1.0;
			_max = 2147483647.0;
			_min = -2147483648.0;
			_variants = new object[0];
		}

		public InputParameterAttribute(InputType inputType, string comment)
			: this()
		{
			if (comment != null)
			{
				// Every "_point_" in the comment becomes a dot, so "Step_point_size" is shown as
				// "Step.size".
				_comment = comment.Replace("_point_", ".");
			}
			this.inputType = inputType;
		}

		public InputParameterAttribute(InputType inputType, string comment, int orderNumber)
			: this(inputType, comment)
		{
			_orderNumber = orderNumber;
			// Only this constructor marks the order as custom. With the other constructor
			// OrderNumber stays 0, and CollectInputParameters numbers the item by its position
			// instead.
			_customOrder = true;
		}

		public Bytecode.InputItem GetInputVarDescriptor(string name, string refl_name, Type refl_type)
		{
			try
			{
				string text = name + "." + refl_name;
				ScriptDataTypes scriptDataTypes = Bytecode.ScriptUtilities.GetScriptDataType(refl_type);
				if (scriptDataTypes == ScriptDataTypes.Int)
				{
					// Int members force zero decimal places. The change is written to this
					// attribute object itself and stays for any later call on it.
					_dec = 0;
				}
				if (scriptDataTypes == ScriptDataTypes.Void)
				{
					return null;
				}
				string text2 = _comment;
				// A comment of exactly "colortype" turns the input into a Color input labelled
				// with the member name.
				if (text2 == "colortype")
				{
					text2 = refl_name;
					scriptDataTypes = ScriptDataTypes.Color;
				}
				// The order number is shifted by one, so an explicit order of 0 is stored as 1.
				Bytecode.InputItem result = new Bytecode.InputItem(text, text2, scriptDataTypes, _orderNumber + 1, null);
				if (scriptDataTypes == ScriptDataTypes.Int || scriptDataTypes == ScriptDataTypes.Double)
				{
					result.Min = _min;
					result.Max = _max;
					result.Increment = _inc;
					result.DecimalPlaces = _dec;
				}
				// Variants hold names at even positions and their values at odd positions. Each
				// name's ToString becomes a key and the element after it becomes its value.
				// Without variants, an enum type supplies its own names and values as the choices.
				if (_variants.Length != 0)
				{
					ArrayList arrayList = new ArrayList();
					ArrayList arrayList2 = new ArrayList();
					int num = 0;
					while (num < _variants.Length)
					{
						arrayList2.Add(_variants[num++].ToString());
						arrayList.Add(_variants[num++]);
					}
					result.ChoiceValues = arrayList;
					result.ChoiceKeys = arrayList2;
				}
				else if (refl_type.IsEnum)
				{
					result.ChoiceValues = new ArrayList(Enum.GetValues(refl_type));
					result.ChoiceKeys = new ArrayList(Enum.GetNames(refl_type));
				}
				else
				{
					result.ChoiceValues = null;
				}
				return result;
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
