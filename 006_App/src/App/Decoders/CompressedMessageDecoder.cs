/*
 * Unpacks a compressed-data field that holds records packed one after another, each a 4-byte
 * big-endian length followed by that many bytes. ConvertFields sends each record to the route
 * directory's ParseMessages and joins every message that comes back. DecodeFieldSets reads each
 * record directly into a FieldSet instead. Both loops use CopyBytes and stop without error at a
 * tail shorter than a length prefix, or at a record that would run past the buffer, returning
 * whatever was decoded up to that point.
 */
using System.Collections.Generic;
using System.Linq;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using FieldModel;
using Gateway;

namespace App.Decoders
{
  internal class CompressedMessageDecoder : IMessageConverter
  { 
    private IRouteDirectory routeDirectory;

    internal CompressedMessageDecoder(IRouteDirectory parentDecoder)
    {
      this.routeDirectory = parentDecoder;
    }

    public Message[] ConvertFields(FieldSet fieldSet)
    {
      ProtocolFields fields = ProtocolFields.Instance;
      byte[] data = (byte[]) fieldSet.GetField(fields.CompressedData).Value;
      return this.DecodeMessages(data);
    }

    private Message[] DecodeMessages(byte[] data)
    {
      List<Message> messageList = new List<Message>();
      int index = 0;
      while (index < data.Length)
      {
        if (data.Length - index < 4)
          break;
        // The length is big-endian: bytes 00 00 01 2C give 0x12C = 300, so the next 300 bytes form
        // one record.
        int length = (int) data[index + 3] | (int) data[index + 2] << 8 | (int) data[index + 1] << 16 | (int) data[index] << 24;
        index += 4;
        // The debug dump prints up to the first 100 bytes of the whole buffer, starting at offset
        // 0, not the bytes of the current record.
        if (length > 10000 && Utils.IsDebug)
        {
          Utils.DebugPrint("reading Compressed message with length= " + length.ToString());
          System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
          stringBuilder.Append("First data is: ");
          for (int index1 = 0; index1 < data.Length && index1 < 100; ++index1)
          {
            stringBuilder.Append((object) data[index1]);
            stringBuilder.Append(' ');
          }
          Utils.DebugPrint(stringBuilder.ToString());
        }
        // CopyBytes moves index past the record only when the copy succeeds.
        byte[] curMessage = this.CopyBytes(data, ref index, length);
        if (curMessage != null)
        {
          Message[] messageArray = this.routeDirectory.ParseMessages(curMessage);
          // When ParseMessages returns null, that record adds nothing and decoding continues with
          // the next record.
          if (messageArray != null)
          {
            for (int index1 = 0; index1 < messageArray.Length; ++index1)
              messageList.Add(messageArray[index1]);
          }
        }
        else
        {
          index -= 4;
          break;
        }
      }
      return messageList.ToArray();
    }

    private byte[] CopyBytes(byte[] data, ref int curIndex, int count)
    {
      try
      {
        // A record that would end past the buffer returns null and leaves curIndex unchanged. A
        // negative length (first prefix byte 0x80 or above) passes this check, but the array
        // allocation then throws, and the catch also returns null.
        if (curIndex + count <= data.Length)
        {
          byte[] destinationArray = new byte[count];
          for (int index = 0; index < count; ++index)
            destinationArray[index] = data[curIndex++];
          return destinationArray;
        }
        return null;
      }
      catch (System.Exception ex)
      {
        System.Console.WriteLine("GARRIVIK Copy Data Error! {0} ", ex.Message);
        return null;
      }
    }

    internal List<FieldSet> DecodeFieldSets(FieldSet fieldSet)
    {
      ProtocolFields fields = ProtocolFields.Instance;
      byte[] data = (byte[]) fieldSet.GetField(fields.CompressedData).Value;
      List<FieldSet> fieldSetList = new List<FieldSet>();
      int curIndex = 0;
      while (curIndex < data.Length)
      {
        if (data.Length - curIndex < 4)
          break;
        int count = (int) data[curIndex + 3] | (int) data[curIndex + 2] << 8 | (int) data[curIndex + 1] << 16 | (int) data[curIndex] << 24;
        curIndex += 4;
        byte[] msg = this.CopyBytes(data, ref curIndex, count);
        if (msg != null)
          fieldSetList.Add(this.ReadFieldSet(msg));
        else
          break;
      }
      return fieldSetList;
    }

    /// <summary>
    /// Deserializes one record as a field set, through a BinaryBuffer wrapped around its bytes.
    /// </summary>
    private FieldSet ReadFieldSet(byte[] msg)
    {
      FieldSet result = new FieldSet();
      App.Messaging.BinaryBuffer reader = new App.Messaging.BinaryBuffer(msg);
      result.Read(reader);
      return result;
    }
  }
}
