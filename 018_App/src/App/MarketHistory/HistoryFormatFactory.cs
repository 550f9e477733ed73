/*
 * Maps a history format version number to the codec that reads and writes that record layout,
 * either directly or from the first four bytes of a buffer. Each codec is created on its first
 * request and then reused from a static field, so all callers asking for a version share one
 * instance. Versions 100, 110 and 111 give quote codecs, 112 and 113 give bar codecs, and 114
 * gives the binary codec, which is also LatestVersion. A Renko bar builder is offered only for
 * version 114.
 */
using System;
using App.Quotes.Serialization;
using Charting;
using com.TalnoNor.Trading.cash;
using com.TalnoNor.Trading.util;
using HistoryBuilders;
using HistoryRequests;

namespace App.MarketHistory
{
    public class HistoryFormatFactory {
        public HistoryFormatFactory() {
        }

        public static IBarCodec GetFormat(byte[] bytes) {
            // Fewer than four bytes cannot hold a version, so null is returned instead of letting
            // BitConverter throw.
            if (bytes == null || bytes.Length < 4) {
                return null;
            }
 
            return GetFormat(BitConverter.ToInt32(bytes, 0));
        }

        public static IBarCodec GetFormat(int version) {
            switch (version) {
                case 100:
                    if (quoteCodecV1 == null) {
                        quoteCodecV1 = new QuoteCodecV1();
                    }
                    return quoteCodecV1;
                case 110:
                    if (quoteCodecV2 == null) {
                        quoteCodecV2 = new QuoteCodecV2();
                    }
                    return quoteCodecV2;
                case 111:
                    if (quoteCodecV3 == null) {
                        quoteCodecV3 = new QuoteCodecV3();
                    }
                    return quoteCodecV3;
                case 112:
                    if (barCodecV1 == null) {
                        barCodecV1 = new BarCodecV1();
                    }
                    return barCodecV1;
                case 113:
                    if (barCodecV2 == null) {
                        barCodecV2 = new BarCodecV2();
                    }
                    return barCodecV2;
                case 114:
                    if (binaryCodec == null) {
                        binaryCodec = new BinaryHistoryCodec();
                    }
                    return binaryCodec;
                // Unknown versions are logged and give null. Callers that use the result directly,
                // such as HistoryRecord.GetRecordSize, then throw NullReferenceException.
                default:
                    Utils.Log("Unknown history format: " + version.ToString(), Array.Empty<object>());
                    return null;
            }
        }

        internal static BarParser GetChartSeries(byte[] bytes, ChartDataType chartDataType) {
            if (bytes == null || bytes.Length < 4) {
                return null;
            }
            return GetChartSeries(BitConverter.ToInt32(bytes, 0), chartDataType);
        }

        private static BarParser GetChartSeries(int version, ChartDataType chartDataType) {
            // Any other version or chart data type yields null, so callers must handle a missing
            // builder.
            if (version == 114 && chartDataType == ChartDataType.Renco) {
                if (renkoBuilder == null) {
                    renkoBuilder = new RenkoBarBuilder();
                }
                return renkoBuilder;
            }
            return null;
        }

        public static int LatestVersion {
            get {
                return 114;
            }
        }

        private static QuoteCodecV1 quoteCodecV1;

        private static QuoteCodecV2 quoteCodecV2;

        private static QuoteCodecV3 quoteCodecV3;

        private static BarCodecV1 barCodecV1;

        private static BarCodecV2 barCodecV2;

        private static BinaryHistoryCodec binaryCodec;

        private static RenkoBarBuilder renkoBuilder;
    }
}
