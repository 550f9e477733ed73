using com.TalnoNor.Trading.message;
using FieldModel;

namespace App.Decoders
{
  internal class ItemListDecoder : IMessageConverter
  {
    public Message[] ConvertFields(FieldSet fieldSet)
    {
      ItemListDecoder.ItemCollector collector = new ItemListDecoder.ItemCollector();
      collector.Result = new App.Alerts.DocumentsMessage();
      fieldSet.GetGroups<TalnoNor.Messages.DocumentMessage>(92).ForEach(new System.Action<TalnoNor.Messages.DocumentMessage>(collector.AddItem));
      return new Message[1]{ collector.Result };
    }

    /// <summary>
    /// Holds the result message so that its AddItem method can serve as the ForEach callback.
    /// </summary>
    private sealed class ItemCollector
    {
      internal App.Alerts.DocumentsMessage Result;

      internal void AddItem(TalnoNor.Messages.DocumentMessage x) => this.Result.AddDocument(x.ToDocument());
    }
  }
}
