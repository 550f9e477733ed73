/*
 * Converts an instrument type field set into one InstrumentTypeMessage with its name, id, parent
 * type id and lot limits, plus language aliases from group 63 and extended key/value fields from
 * group 11.
 */
using System.Collections.Generic;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cache.instruments;
using com.TalnoNor.Trading.message;
using FieldModel;

namespace App.Decoders
{
	class InstrumentTypeParser : IMessageConverter
	{
		public Message[] ConvertFields(FieldSet fieldSet)
		{
			Message msg = new InstrumentTypeMessage();
			ProtocolFields fids = ProtocolFields.Instance;
			((InstrumentTypeMessage)msg).TypeName = fieldSet.GetString(fids.Name);
			((InstrumentTypeMessage)msg).TypeId = fieldSet.GetInt(fids.FieldInstrumentTypeId);
			((InstrumentTypeMessage)msg).SuperTypeId = fieldSet.GetInt(fids.SuperId);
			((InstrumentTypeMessage)msg).LanguageAliases = GetLanguageAliases(fieldSet);
			((InstrumentTypeMessage)msg).MinimalLot = (decimal?)fieldSet.GetNullableDouble(fids.MinimalLot);
			((InstrumentTypeMessage)msg).MaximalLot = fieldSet.GetNullableInt(fids.MaxLot);

			// Each key/value row writes into ExtendedFields, so a repeated key keeps the last
			// value.
			List<FieldSet> fss = fieldSet.GetGroups(11);
			foreach (FieldSet f in fss)
			{
				((InstrumentTypeMessage)msg).ExtendedFields[f.GetString(fids.Key)] = f.GetString(fids.Value);
			}

			return new Message[] { msg };
		}

		/// <summary>
		/// Returns null when no alias rows exist; otherwise maps each language to its name, with
		/// the last row winning. Unlike the instrument parser, descriptions are not read.
		/// </summary>
		private InstrumentTypeLanguageAliases GetLanguageAliases(FieldSet fieldSet)
		{
			List<FieldSet> fss = fieldSet.GetGroups(63);
			int length = fss.Count;
			if (length == 0)
				return null;

			ProtocolFields Fids = ProtocolFields.Instance;
			InstrumentTypeLanguageAliases languageAliases = new InstrumentTypeLanguageAliases();
			foreach (FieldSet fs in fss)
			{
				string lang = fs.GetString(Fids.Lang);
				string instrumentName = fs.GetString(Fids.Name);
				languageAliases.LangAliases[lang] = instrumentName;
			}

			return languageAliases;
		}
	}
}
