/*
 * Plain holder for one audio sample's buffer, format information and pool state, using an NAudio
 * WaveFormat as its format object.
 */
using System;
using NAudio.Wave;

namespace MediaExchangeProxy
{
    class MediaSegment : IMediaSegment
    {
        private IMediaBuffer _mediaBuffer;
        MediaFormatType _eMediaFormatType;
        MediaFormatSubType _eMediaFormatSubType;
        WaveFormat _audioFormat;
        private MediaSegmentState _eState;

        /// <summary>
        /// Buffer starts null until the pool sets it; State starts Free as the enum's zero value;
        /// the format defaults to a new WaveFormat with Audio and WaveAudio.
        /// </summary>
        public MediaSegment()
        {
            _mediaBuffer = null;
            _audioFormat = new WaveFormat();
            _eMediaFormatSubType = MediaFormatSubType.WaveAudio;
            _eMediaFormatType = MediaFormatType.Audio;
        }
        public IMediaBuffer Buffer 
        {
            get 
            {
                return _mediaBuffer;
            }
            set
            {
                _mediaBuffer = value;
            }
        }

        public MediaSegmentState State 
        {
            get 
            {
                return _eState;
            }
            set
            {
                _eState = value;
            }
        }
        public MediaFormatSubType MediaFormatSubType
        {
            get
            {
                return _eMediaFormatSubType;
            }
            set
            {
                _eMediaFormatSubType = value;
            }
        }
        public MediaFormatType MediaFormatType
        {
            get
            {
                return _eMediaFormatType;
            }
            set
            {
                _eMediaFormatType = value;
            }
        }

        /// <summary>
        /// Typed as object for the interface, but the setter casts to WaveFormat, so any other type
        /// throws InvalidCastException; null is accepted.
        /// </summary>
        public object  Format
        {
            get
            {
                return _audioFormat;
            }
            set
            {
               _audioFormat = (WaveFormat)value;
            }
        }
    }
}
