/*
 * A threaded processor whose OnProcess passes each byte array it receives straight to
 * ProcessBinaryMessage on the connection given to the constructor, with no copy or check.
 */
using __n2959dba4728dcb5ede474769;
using __n207e792794091da86ed3932c;

namespace Messaging2
{
    internal class ForwardingProcessor : __n2959dba4728dcb5ede474769.ThreadedProcessor<byte[]>
    {
        private readonly VeldeVoConnection connection;

        public ForwardingProcessor(VeldeVoConnection parent) : base("FakeBufferedProcessor", true)
        {
            connection = parent;
        }
        protected override void OnProcess(byte[] message)
        {
            connection.ProcessBinaryMessage(message);
        }
    }
}
