/*
 * Shows one image picked from a list of URLs, choosing by a shared rotation number so that all
 * instances pick the same index for lists of equal length. The number, 0 to 99, lives in a static
 * field and is stored in Akavache's LocalMachine cache with an expiry of TimeToChange minutes, and
 * Init loads it at startup. When ImagesSource or TimeToChange changes, the control picks an image
 * first. It then checks asynchronously whether the cached number is older than TimeToChange and,
 * if so, resets it to -1 so that the next pick draws a new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Akavache;
using Xamarin.Forms;

namespace BrasaBex.Views.Controls
{
    public class MultiImageView : ImageView
    {
        const string ImageRotationNumberCacheKey = "ImageRotationNumber";
        /// <summary>
        /// -1 means no number yet; any other value is shared by every instance.
        /// </summary>
        static int ImageRotationNumber = -1;

        public static readonly BindableProperty ImagesSourceProperty = BindableProperty.Create(
            "ImagesSource", typeof(IList<string>), typeof(ImageView), null, BindingMode.TwoWay, propertyChanged: OnImagesSourcePropertyChanged);

        public IList<string> ImagesSource
        {
            get => (IList<string>)GetValue(ImagesSourceProperty);
            set => SetValue(ImagesSourceProperty, value);
        }

        public static readonly BindableProperty TimeToChangeProperty = BindableProperty.Create(
            "TimeToChange", typeof(double), typeof(MultiImageView), 1440.0, BindingMode.TwoWay, propertyChanged: OnImagesSourcePropertyChanged);

        public double TimeToChange
        {
            get => (double)GetValue(TimeToChangeProperty);
            set => SetValue(TimeToChangeProperty, value);
        }

        public static void Init()
        {
            try
            {
                var cache = BlobCache.LocalMachine.GetObject<int>(ImageRotationNumberCacheKey);
                // Errors, including a missing key, are swallowed, so the field stays -1 and the
                // first pick draws a number.
                cache.Subscribe(number => { ImageRotationNumber = number; }, ex => { });
            }
            catch (KeyNotFoundException)
            {
                // it threw the exception because there is no item in the cache
            }
        }

        private static void OnImagesSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var instance = bindable as MultiImageView;
            instance.SetRandomImage();
            // Runs after the pick, so an expired number still serves this pick and only later
            // picks get a new one.
            RefreshTimeToChangeImages(instance.TimeToChange);
        }

        private static void RefreshTimeToChangeImages(double timeToChange)
        {
            // A TimeToChange of zero skips the expiry check entirely.
            if (Math.Abs(timeToChange) < 0.001)
            {
                // No time to change provided
                return;
            }

            // Check if the Image number has expired
            var createAtObservable = BlobCache.LocalMachine.GetCreatedAt(ImageRotationNumberCacheKey);
            createAtObservable.Subscribe(time =>
            {
                // No creation time means there is no cached entry, so a new number is drawn on the
                // next pick.
                if (!time.HasValue)
                {
                    ImageRotationNumber = -1;
                    return;
                }
                // For example, a number cached at 10:00 with 1440 minutes expires at 10:00 the
                // next day.
                var expirationTime = time.Value.AddMinutes(timeToChange);
                var isExpired = DateTimeOffset.Now >= expirationTime;
                if (!isExpired)
                {
                    return;
                }
                // Invalidate cache and refresh image
                BlobCache.LocalMachine.Invalidate(ImageRotationNumberCacheKey);
                ImageRotationNumber = -1;
            });
        }

        private int GetImageRotationNumber()
        {
            // Generate a random number if it not exists
            if (ImageRotationNumber == -1)
            {
                // Next(100) yields 0 to 99, and the number is stored with the same expiry the
                // check above uses.
                ImageRotationNumber = new Random().Next(100);
                BlobCache.LocalMachine.InsertObject(ImageRotationNumberCacheKey, ImageRotationNumber, TimeSpan.FromMinutes(TimeToChange));
            }

            return ImageRotationNumber;
        }

        private void SetRandomImage()
        {
            if (ImagesSource?.Any() ?? false)
            {
                // For example, number 37 with 4 images gives 37 % 4 = index 1; the clamp then
                // keeps the index within the list.
                var imageNumber = GetImageRotationNumber() % ImagesSource.Count;
                imageNumber = Math.Max(0, Math.Min(imageNumber, ImagesSource.Count() - 1));
                ImageSource = ImagesSource.ElementAtOrDefault(imageNumber);
            }
        }
    }
}
