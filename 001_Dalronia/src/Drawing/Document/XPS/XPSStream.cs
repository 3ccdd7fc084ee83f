using System;
using System.IO;
using Dalronia.Core.Modes;
using Dalronia.Filters.Zip;

namespace Dalronia.Drawing.Document.XPS {
  /// <summary>
  /// Buffers written bytes, compresses them with deflate into an in-memory stream 
  /// and reads them back decompressed after switching from the writing to the reading mode.
  /// </summary>
  internal class XpsStream : Stream {
    private DeflateCompressor deflater;
    private Inflater inflater;
    private Stream baseStream;
    private bool ownsStream;
    private byte[] chunk;
    private int chunkLength;
    private AccessMode mode;

    /// <summary>
    /// Initializes a new instance of the class <see cref="XpsStream"/> and 
    /// sets the initial writing mode for buffering and compression.
    /// </summary>
    public XpsStream() : base() {
      // The chunk holds bytes not yet compressed while writing. It is also the scratch buffer for
      // deflate output when flushing and for compressed input when reading.
      chunk = new byte[ 2048 ];
      baseStream = new MemoryStream();
      ownsStream = true;
      // The second argument is true here and for the Inflater made in the Position setter; change
      // the two together.
      deflater = new DeflateCompressor( DeflateCompressor.DefaultCompression, true );
      mode = AccessMode.Write;
    }

    /// <summary>
    /// Gets or sets the reading or writing mode for the current <see cref="XpsStream"/>.
    /// </summary>
    /// <remarks>
    /// Allows switching modes only from writing to reading.
    /// </remarks>
    public AccessMode Mode {
      get {
        return mode;
      }
      set {
        // The only allowed change is Write to Read. Setting Read twice, or going back to Write,
        // throws. The mode is set before Flush because Flush only acts in Read mode.
        if ( this.mode == AccessMode.Write && value == AccessMode.Read ) {
          this.mode = value;
          // After this the deflater is null, so Length and any further compression no longer work.
          this.Flush();
        } else {
          throw new Exception( "Can not change XPSStream mode" );
        }
      }
    }

    /// <summary>
    /// Closes the current <see cref="XpsStream"/> and 
    /// releases all associated resources.
    /// </summary>
    public override void Close() {
      // The deflater is only finished here if Flush has not already done so. The base stream is
      // closed only when this instance created it.
      if ( this.deflater != null ) {
        this.deflater.Finish();
      }
      this.deflater = null;
      this.inflater = null;
      if ( this.ownsStream && this.baseStream != null ) {
        this.baseStream.Close();
      }
      this.baseStream = null;
      this.chunk = null;
    }

    /// <summary>
    /// In the reading mode, compresses the buffered data and completes the compressed data 
    /// of the current <see cref="XpsStream"/>.
    /// </summary>
    public override void Flush() {
      // Flush does nothing in Write mode, so a partly filled chunk stays buffered until the mode
      // switches to Read. The order matters: feed the pending bytes, finish, then drain.
      if ( this.mode == AccessMode.Read ) {
        if ( chunkLength > 0 ) {
          deflater.SetInput( chunk, 0, chunkLength );
          chunkLength = 0;
        }
        this.deflater.Finish();
        int length;
        // Deflate is called until it returns zero, so all compressed output reaches the base
        // stream before the deflater is dropped.
        while ( ( length = deflater.Deflate( chunk, 0, chunk.Length ) ) != 0 ) {
          baseStream.Write( chunk, 0, length );
        }
        // With both deflater and inflater null, Position returns -1 until it is set to zero.
        this.deflater = null;
      }
    }

    /// <summary>
    /// Seeking is not supported by the current <see cref="XpsStream"/>.
    /// </summary>
    /// <param name="offset">A byte offset relative to the <i>origin</i> parameter.</param>
    /// <param name="origin">A value of type <see cref="SeekOrigin"/> indicating the reference point 
    /// used to obtain the new position.</param>
    /// <returns>The new position within the current <see cref="XpsStream"/>.</returns>
    /// <exception cref="NotSupportedException"/>
    public override long Seek( long offset, SeekOrigin origin ) {
      throw new NotSupportedException();
    }

    /// <summary>
    /// Setting the length is not supported by the current <see cref="XpsStream"/>.
    /// </summary>
    /// <param name="value">The desired length of the current stream in bytes.</param>
    public override void SetLength( long value ) {
      throw new NotSupportedException();
    }

    /// <summary>
    /// Reads a block of decompressed bytes from the current <see cref="XpsStream"/> 
    /// and writes the data to a buffer.
    /// </summary>
    /// <param name="buffer">An array of bytes.</param>
    /// <param name="offset">The zero-based byte offset.</param>
    /// <param name="count">The maximum number of bytes to be read.</param>
    /// <returns>The total number of bytes written into the buffer, 
    /// or zero if the end of the stream is reached.</returns>
    public override int Read( byte[ ] buffer, int offset, int count ) {
      // Position must be set to zero before the first Read; that is where the inflater is created.
      if ( this.mode == AccessMode.Read ) {
        int result = 0;
        int readed;
        while ( count > 0 ) {
          // When the base stream is exhausted, control falls through to Inflate. Its zero result
          // then ends the loop, so the result can be less than count.
          if ( this.inflater.NeedsInput ) {
            if ( ( readed = baseStream.Read( chunk, 0, chunk.Length ) ) != 0 ) {
              inflater.SetInput( chunk, 0, readed );
              continue;
            }
          }
          if ( ( readed = inflater.Inflate( buffer, offset, count ) ) == 0 ) {
            break;
          }
          result += readed;
          offset += readed;
          count -= readed;
        }
        return result;
      } else {
        throw new NotSupportedException();
      }
    }

    /// <summary>
    /// Writes a sequence of bytes to the current <see cref="XpsStream"/>, compressing every filled buffer.
    /// </summary>
    /// <param name="buffer">An array of bytes.</param>
    /// <param name="offset">The zero-based byte offset in buffer at which to begin copying 
    /// bytes to the current stream.</param>
    /// <param name="count">The number of bytes to be written.</param>
    public override void Write( byte[ ] buffer, int offset, int count ) {
      if ( this.mode == AccessMode.Write ) {
        while ( count > 0 ) {
          // Copies only what fits in the chunk. For example, with chunkLength 2000 and count 100,
          // 48 bytes fill the chunk, the chunk is compressed, and the other 52 go into the empty
          // chunk.
          int free = Math.Min( count, chunk.Length - chunkLength );
          Array.Copy( buffer, offset, chunk, chunkLength, free );
          offset += free;
          chunkLength += free;
          count -= free;
          // A full chunk is compressed at once; a partial chunk waits for Flush.
          if ( chunkLength == chunk.Length ) {
            chunkLength = 0;
            deflater.SetInput( chunk, 0, chunk.Length );
            while ( ( free = deflater.Deflate( chunk, 0, chunk.Length ) ) != 0 ) {
              baseStream.Write( chunk, 0, free );
            }
          }
        }
      } else {
        throw new NotSupportedException();
      }
    }

    /// <summary>
    /// Gets a value indicating whether the current <see cref="XpsStream"/> is in the reading mode.
    /// </summary>
    public override bool CanRead {
      get {
        return mode == AccessMode.Read;
      }
    }

    /// <summary>
    /// Gets a value indicating whether the current <see cref="XpsStream"/> supports seeking; always false.
    /// </summary>
    public override bool CanSeek {
      get {
        return false;
      }
    }

    /// <summary>
    /// Gets a value indicating whether the current <see cref="XpsStream"/> is in the writing mode.
    /// </summary>
    public override bool CanWrite {
      get {
        return mode == AccessMode.Write;
      }
    }

    /// <summary>
    /// Gets the length in bytes of the current <see cref="XpsStream"/>.
    /// </summary>
    public override long Length {
      get {
        // Counts only bytes already handed to the deflater, not those still waiting in the chunk.
        return deflater.TotalIn;
      }
    }

    /// <summary>
    /// Gets the position within the current <see cref="XpsStream"/>; 
    /// setting is only supported for the zero position, which starts reading from the beginning.
    /// </summary>
    public override long Position {
      get {
        // While writing, this is bytes handed to the deflater plus bytes buffered. After Flush and
        // before a reset it is -1. While reading, it is the decompressed bytes produced so far.
        return this.inflater == null ? ( this.deflater == null ? -1 : this.deflater.TotalIn + chunkLength ) : this.inflater.TotalOut;
      }
      set {
        if ( value == 0 ) {
          // Zero is the only accepted value. It starts a fresh inflater over the rewound
          // compressed data, so reading always restarts from the first byte.
          this.inflater = new Inflater( true );
          this.baseStream.Position = 0;
        } else {
          throw new NotSupportedException();
        }
      }
    }

    /// <summary>
    /// Writes a byte to the current <see cref="XpsStream"/> at the current position.
    /// </summary>
    /// <param name="value">The byte to write to the stream.</param>
    public override void WriteByte( byte value ) {
      // Uses the same full-chunk handling as Write; keep the two in step.
      chunk[ chunkLength ] = value;
      chunkLength++;
      if ( chunkLength == chunk.Length ) {
        chunkLength = 0;
        deflater.SetInput( chunk, 0, chunk.Length );
        int length;
        while ( ( length = deflater.Deflate( chunk, 0, chunk.Length ) ) != 0 ) {
          baseStream.Write( chunk, 0, length );
        }
      }
    }
  }
}
