/*
 * Single read-write Token property, shared by every model interface that extends it.
 */
namespace Common.Model
{
	public interface ITokenProvider
	{
		hz Token
		{
			set;
			get;
		}
	}
}
