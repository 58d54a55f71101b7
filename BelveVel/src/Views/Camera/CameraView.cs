/*
 * A cross-platform camera view whose camera choice, ARC type, capture mode and flash mode are
 * bindable properties. CaptureMode and FlashMode each have one member, which is also the default.
 * Shutter reads none of these properties; it raises MediaCaptured with a copy of a fixed byte
 * array embedded in the class.
 */
using System;
using BelveVel.Models;
using Xamarin.Forms;

namespace BelveVel.Views.Camera
{
    public enum CaptureMode { Photo }

    public enum FlashMode { Off }

    public class MediaCapturedEventArgs : EventArgs
    {
        public MediaCapturedEventArgs(byte[] imageData) { ImageData = imageData; }

        public byte[] ImageData { get; }
    }

    public class CameraView : View
    {
        public static readonly BindableProperty CameraOptionsProperty = BindableProperty.Create(nameof(CameraOptions), typeof(CameraOptions), typeof(CameraView), CameraOptions.Default);
        public static readonly BindableProperty ARCTypeProperty = BindableProperty.Create(nameof(ARCType), typeof(int), typeof(CameraView), 0);
        public static readonly BindableProperty CaptureModeProperty = BindableProperty.Create(nameof(CaptureMode), typeof(CaptureMode), typeof(CameraView), CaptureMode.Photo);
        public static readonly BindableProperty FlashModeProperty = BindableProperty.Create(nameof(FlashMode), typeof(FlashMode), typeof(CameraView), FlashMode.Off);

        public CameraOptions CameraOptions { get => (CameraOptions)GetValue(CameraOptionsProperty); set => SetValue(CameraOptionsProperty, value); }
        public int ARCType { get => (int)GetValue(ARCTypeProperty); set => SetValue(ARCTypeProperty, value); }
        public CaptureMode CaptureMode { get => (CaptureMode)GetValue(CaptureModeProperty); set => SetValue(CaptureModeProperty, value); }
        public FlashMode FlashMode { get => (FlashMode)GetValue(FlashModeProperty); set => SetValue(FlashModeProperty, value); }

        public event EventHandler<MediaCapturedEventArgs> MediaCaptured;
        public event EventHandler<string> MediaCaptureFailed;
        public event EventHandler<bool> OnAvailable;

        /// <summary>
        /// Decoded once when the type initializes and shared by all instances.
        /// </summary>
        static readonly byte[] blank = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4//8/AAX+Av4N70a4AAAAAElFTkSuQmCC");

        public void Shutter()
        {
            // Cloning gives each event its own array, so a handler that edits the bytes cannot
            // alter the shared data or later captures; with no subscribers nothing is raised.
            MediaCaptured?.Invoke(this, new MediaCapturedEventArgs((byte[])blank.Clone()));
        }
    }
}
