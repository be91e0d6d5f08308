/*
 * Builds reading configurators for a group, either general or calibration ones. Construction
 * checks the required inputs and wraps the data accessors, group, optional specimen, position data
 * and percentage mode in one ReadingAccessorFactory. Every configurator this factory creates
 * receives that same accessor factory, together with the shared reading source, pipeline
 * configurator, descriptor factory, specimen and playback manager. After Dispose, any call to
 * either create method throws. SetGroup changes the group inside the shared accessor factory, not
 * inside configurators that were already built.
 */
namespace Minoza.Model.Reading
{
    using System;

    using BaseUtil.Net.Extensions;
    using BaseUtil.Net.Value.Presentation;

    using Minoza.Model.Layout.Configuration;
    using Minoza.Model.Data;
    using Minoza.Model.Playback;
    using Minoza.Model.Position;
    using Minoza.Model.Reading.Accessor;
    using Minoza.Model.Specimen;
    using Minoza.Model.UltrasoundTechnology;

    internal class ReadingConfiguratorFactory : ICalibrationReadingConfiguratorFactory
    {
        #region Fields
        /// <summary>
        /// Owned by this factory: it is created in the constructor, handed to every configurator,
        /// and disposed in Dispose.
        /// </summary>
        private readonly ReadingAccessorFactory _readingAccessorFactory;

        private readonly IReadingSource _readingSource;

        private readonly IBusinessPipelineConfigurator _businessPipelineConfigurator;

        private readonly IReadingDescriptorFactory _readingDescriptorFactory;

        /// <summary>
        /// Optional constructor argument, so it may be null; it is passed to the accessor factory
        /// and to each configurator as given.
        /// </summary>
        private readonly IInternalSpecimen _specimen;

        /// <summary>
        /// Optional and may be null; it is forwarded to each configurator unchanged.
        /// </summary>
        private readonly IPlaybackCommandManager _playbackCommandManager;

        /// <summary>
        /// Set by Dispose and checked by ValidateDisposed before each creation.
        /// </summary>
        private bool _isDisposed;
        #endregion

        #region Properties
        /// <summary>
        /// Copied into each configurator when it is created, so changing it later does not affect
        /// configurators that already exist.
        /// </summary>
        public bool IsExecutingTests { get; set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Requires the C-scan accessor, reading source, descriptor factory, pipeline configurator,
        /// group, percentage mode, velocity and unit type. Every parameter from the playback
        /// manager onward defaults to null and is stored or forwarded without a check.
        /// </summary>
        public ReadingConfiguratorFactory(ICScanDataAccessor cScanDataAccessor,
                                          IAScanDataAccessor aScanDataAccessor,
                                          IReadingSource readingSource,
                                          IReadingDescriptorFactory readingDescriptorFactory,
                                          IBusinessPipelineConfigurator businessPipelineConfigurator,
                                          IInternalGroup group,
                                          IValueProperty<double> percentageMode,
                                          INumericProperty<double> velocity,
                                          IValueProperty<UltrasoundUnitType> ultrasoundUnitType,
                                          IPlaybackCommandManager playbackCommandManager = null,
                                          IValueProperty<int> thicknessEchoQuantity = null,
                                          IInternalSpecimen specimen = null,
                                          IPositionAccessorBuilder positionAccessorBuilder = null,
                                          ICursorPositions oldCursorPositions = null)
        {
            if (cScanDataAccessor == null)
            {
                throw new ArgumentNullException(nameof(cScanDataAccessor));
            }

            if (readingSource == null)
            {
                throw new ArgumentNullException(nameof(readingSource));
            }

            readingDescriptorFactory.ThrowIfNull(nameof(readingDescriptorFactory));

            if (businessPipelineConfigurator == null)
            {
                throw new ArgumentNullException(nameof(businessPipelineConfigurator));
            }

            if (group == null)
            {
                throw new ArgumentNullException(nameof(group));
            }

            percentageMode.ThrowIfNull(nameof(percentageMode));
            velocity.ThrowIfNull(nameof(velocity));
            ultrasoundUnitType.ThrowIfNull(nameof(ultrasoundUnitType));

            _readingSource = readingSource;
            _businessPipelineConfigurator = businessPipelineConfigurator;
            _readingDescriptorFactory = readingDescriptorFactory;
            _specimen = specimen;
            _playbackCommandManager = playbackCommandManager;

            // One accessor factory is built here from the group and the optional inputs. The
            // configurators created later share this instance rather than each getting its own.
            _readingAccessorFactory = new ReadingAccessorFactory(cScanDataAccessor,aScanDataAccessor,group,thicknessEchoQuantity,specimen,positionAccessorBuilder,oldCursorPositions,percentageMode);

            _isDisposed = false;
        }
        #endregion

        public void Dispose()
        {
            // Releases the shared accessor factory, which every configurator created here also
            // uses. The flag set next makes later create calls throw.
            _readingAccessorFactory?.Dispose();
            _isDisposed = true;
        }

        /// <summary>
        /// Public route through the calibration interface. It goes through the same disposal check
        /// as the internal method.
        /// </summary>
        public ICalibrationReadingConfigurator CreateCalibrationReadingConfigurator(IInternalGroup group)
        {
            return CreateInternalCalibrationReadingConfigurator(group);
        }

        /// <summary>
        /// Forwards to the shared accessor factory and does not check whether this factory has been
        /// disposed.
        /// </summary>
        internal void SetGroup(IInternalGroup group)
        {
            _readingAccessorFactory.SetGroup(group);
        }

        /// <summary>
        /// Creates a new reading configurator
        /// </summary>
        /// <returns>The new readings configurator</returns>
        internal ReadingsConfigurator CreateInternalReadingConfigurator(IInternalGroup group)
        {
            ValidateDisposed();
            // IsExecutingTests is copied at creation, so the new configurator keeps the value that
            // was current at this moment.
            return new ReadingsConfigurator(_readingAccessorFactory,_readingSource,_businessPipelineConfigurator,_readingDescriptorFactory,group,_specimen,_playbackCommandManager)
            {
                IsExecutingTests = IsExecutingTests
            };
        }

        private CalibrationReadingsConfigurator CreateInternalCalibrationReadingConfigurator(IInternalGroup group)
        {
            ValidateDisposed();
            // Takes the same arguments as the general configurator and differs only in the type it
            // builds.
            return new CalibrationReadingsConfigurator(_readingAccessorFactory, _readingSource, _businessPipelineConfigurator, _readingDescriptorFactory, group, _specimen, _playbackCommandManager)
            {
                IsExecutingTests = IsExecutingTests
            };
        }

        private void ValidateDisposed()
        {
            if (_isDisposed)
            {
                throw new Exception("The current reading factory has been disposed.");
            }
        }
    }
}
