/*
 * A channel that passes messages, with an index, to a MessageProcessor given at construction,
 * initializing that processor once when the channel is built.
 */
using Dalronia.Publisher.n1EA4;
using Dalronia.Publisher.n337B;

namespace Dalronia.Processing.Channels
{
	class ProcessingChannel : ChannelBase
	{
		MessageProcessor processor;

		public ProcessingChannel(ChannelHost host, Endpoint endpoint) : base(host, endpoint)
		{
		}

		public ProcessingChannel(ChannelHost host, Endpoint endpoint, Endpoint remoteEndpoint, object state)
			: base(host, endpoint, remoteEndpoint, state)
		{
		}

		public ProcessingChannel(ChannelHost host, Endpoint endpoint, MessageProcessor processor) : base(host, endpoint)
		{
			this.processor = processor;
			// Initialization runs here, before any Process call can reach the processor.
			processor.Initialize();
		}

		public void Process(Message message, int index)
		{
			// Forwards the inherited BBox unchanged along with the message and index.
			processor.Process(message, BBox, index);
		}
	}
}
