/*
 * Carries either a reply message or an error text and code, depending on which constructor was
 * used. After the error constructor, Message stays null, and no value can be changed from outside
 * afterwards.
 */
using com.TalnoNor.Trading.message;

namespace Charting {
	public class ResponseResult<T> where T : Message {
		private T message;
		private string errorText;
		private int errorCode;

		public T Message { get => this.message; private set => this.message = value; }

		public string ErrorText { get => this.errorText; private set => this.errorText = value; }

		public int ErrorCode { get => this.errorCode; private set => this.errorCode = value; }

		public ResponseResult(string errorText, int errorCode) {
			this.ErrorText = errorText;
			this.ErrorCode = errorCode;
		}

		public ResponseResult(T msg) => this.Message = msg;
	}
}
