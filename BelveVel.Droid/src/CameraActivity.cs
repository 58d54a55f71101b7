/*
 * Runs a photo capture screen on the Android.Hardware.Camera API for the step named by the
 * arc_type intent extra. OnCreate opens a camera, places a NativeCameraPreview under a guide
 * overlay chosen by GetARCPic, and sets the button labels for the current language. The capture
 * button calls TakePicture with this activity as callback. OnPictureTaken rotates and recompresses
 * the JPEG into the photo field, then ChangeView(2) shows that still in place of the live preview.
 * Use passes photo to MainActivity's byte TaskCompletionSource and finishes, while ReTake calls
 * ChangeView(1) to reopen the camera.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Acr.UserDialogs;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Hardware;
using Android.Hardware.Camera2;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using BelveVel.Models;
using BelveVel.Droid.Views;
using Java.IO;
using AndroidHUD;

namespace BelveVel.Droid
{
    /// <summary>
    /// The activity is its own shutter and picture callback, so TakePicture(this, this, this)
    /// routes both raw and JPEG data into OnPictureTaken, which ignores null data.
    /// </summary>
    [Activity(Label = "CameraActivity")]
    public class CameraActivity : Activity, Android.Hardware.Camera.IPictureCallback, Android.Hardware.Camera.IShutterCallback
    {
        /// <summary>
        /// Built around one specific Camera instance, so it is recreated each time ChangeView(1)
        /// reopens the camera.
        /// </summary>
        NativeCameraPreview mPreview;
        /// <summary>
        /// Null when GetCameraInstance failed or after Use released it; ChangeView(1) uses
        /// ?.Release() so a null camera is tolerated there.
        /// </summary>
        Android.Hardware.Camera mCamera;
        Button btnClick, btnPreView, btnTake, btnReTake;
        FrameLayout camera_preview;
        /// <summary>
        /// Overlay guide decoded once in OnCreate; the identity Matrix makes it an unrotated copy,
        /// and both ChangeView modes reuse it as the top layer.
        /// </summary>
        Bitmap rotatedBitmap;
        /// <summary>
        /// Id passed to Camera.Open: 1 when arc_type is 3, otherwise the field default 0.
        /// </summary>
        int camera_type;
        /// <summary>
        /// Read from the intent (default 1); selects the overlay, the camera id, the rotation angle
        /// and the dialog shown after capture.
        /// </summary>
        int arc_type;
        string mode;
        /// <summary>
        /// Rotated, recompressed JPEG of the last capture; null before any capture and cleared by
        /// Use and by ChangeView(1), so Use only delivers a shot taken since the last retake.
        /// </summary>
        byte[] photo;
        /// <summary>
        /// Most recently created dialog; the OK handler in OnPictureTaken reads this field at click
        /// time, so it dismisses whichever dialog was assigned last.
        /// </summary>
        Android.App.Dialog dialog;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The Fullscreen flag together with LayoutFullscreen lets the preview draw behind the
            // status bar.
            this.Window.AddFlags(WindowManagerFlags.Fullscreen);
            var uiOptions = SystemUiFlags.LayoutFullscreen;
            // Created before the try so the catch block can show the error message.
            var alert = new AlertDialog.Builder(this);
            this.Window.DecorView.SystemUiVisibility = (StatusBarVisibility)uiOptions;

            SetContentView(Resource.Layout.Camera_Main);

            btnClick = (Button)FindViewById(Resource.Id.btnClick);
            btnPreView = (Button)FindViewById(Resource.Id.btnPreView);
            btnReTake = (Button)FindViewById(Resource.Id.btnReTake);

            try
            {
                // The HUD is dismissed on both the success path and the catch path.
                AndHUD.Shared.Show(this, "Loading");
                arc_type = Intent.GetIntExtra("arc_type", 1);
                mode = Intent.GetStringExtra("mode");
                CameraManager cm = (CameraManager)GetSystemService(Context.CameraService);
                String[] cameraList = cm.GetCameraIdList();
                // For example, arc_type 3 opens camera id 1, and arc_type 1 or 2 opens id 0.
                if (arc_type == 3)
                {
                    camera_type = 1;
                }
                mCamera = GetCameraInstance(camera_type);

                int arc = GetARCPic(AppData.Language, arc_type);

                mPreview = new NativeCameraPreview(this, mCamera);
                camera_preview = FindViewById<FrameLayout>(Resource.Id.camera_preview);
                // Index 0 puts the preview at the bottom of the FrameLayout, so the overlay added
                // at index 1 draws over it.
                camera_preview.AddView(mPreview, 0);

                Bitmap bitmap = Android.Graphics.BitmapFactory.DecodeResource(Resources, arc);
                // When decoding yields null, no overlay is added and rotatedBitmap stays null,
                // which ChangeView checks before reusing it.
                if (bitmap != null)
                {
                    Matrix matrix = new Matrix();
                    rotatedBitmap = Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height, matrix, false);
                    ImageView imgDisplay = new ImageView(this);
                    imgDisplay.SetImageBitmap(rotatedBitmap);
                    camera_preview.AddView(imgDisplay, 1);
                }

                // For any other language value, the buttons keep the labels from the layout.
                if (AppData.Language == (int)Languages.vietnamese)
                {
                    btnClick.Text = "Xác nhận";
                    btnPreView.Text = "CHỤP ẢNH";
                    btnReTake.Text = "Chụp lại";
                }
                else if (AppData.Language == (int)Languages.indonesian)
                {
                    btnClick.Text = "Foto sudah ok";
                    btnPreView.Text = "Foto";
                    btnReTake.Text = "Foto ulang";
                }
                else if (AppData.Language == (int)Languages.english)
                {
                    btnClick.Text = "Use";
                    btnPreView.Text = "Take a photo";
                    btnReTake.Text = "ReTake";
                }
                AndHUD.Shared.Dismiss(this);
            }
            catch (Exception ex)
            {
                // The click handlers below sit outside this try, so they are still attached after
                // a failure here.
                AndHUD.Shared.Dismiss(this);
                alert.SetMessage(ex.Message);
                dialog = alert.Create();
                dialog.Show();
            }

            // Use: releases the camera and hands the captured bytes back to MainActivity.
            btnClick.Click += (b, e) =>
            {
                var alert = new AlertDialog.Builder(this);

                try
                {
                    // Release errors are shown but do not stop delivery of the photo below.
                    mCamera.Release();
                    mCamera.Dispose();
                    mCamera = null;
                }
                catch (Exception ex)
                {
                    alert.SetMessage(ex.Message);
                    dialog = alert.Create();
                    dialog.Show();
                }

                // With no photo yet, Use only releases the camera and the activity stays open;
                // ReTake then reopens it through ChangeView(1).
                if (photo != null)
                {
                    // TaskCompletionSource.SetResult throws if the task is already completed, so
                    // only one delivery is possible per pending request.
                    MainActivity.Instance.TakeImageBytesTaskCompletionSource.SetResult(photo);
                    photo = null;
                    Finish();
                }
            };

            btnPreView.Click += (b, e) =>
            {
                var alert = new AlertDialog.Builder(this);
                try
                {
                    AndHUD.Shared.Show(this, "Loading");
                    // All buttons stay hidden until ChangeView(2) shows Use and ReTake again after
                    // the picture arrives, so a second capture cannot start in the meantime.
                    btnClick.Visibility = ViewStates.Gone;
                    btnReTake.Visibility = ViewStates.Gone;
                    btnPreView.Visibility = ViewStates.Gone;

                    Android.Hardware.Camera.Parameters parameters = mCamera.GetParameters();
                    if (parameters != null)
                    {
                        try
                        {
                            // Quality 50 applies to the camera's JPEG; OnPictureTaken decodes it
                            // and recompresses at 60 after rotating.
                            parameters.JpegQuality = 50;
                            parameters.PictureFormat = Android.Graphics.ImageFormatType.Jpeg;
                            // The picture size is picked from the preview's size list. An empty
                            // list makes getOptimalSize return null, and the exception that
                            // follows is swallowed, so the camera keeps its current parameters.
                            IList<Android.Hardware.Camera.Size> sizes = mPreview.supportedPreviewSizes;
                            Android.Hardware.Camera.Size optimalSize = getOptimalSize(sizes);
                            parameters.SetPictureSize(optimalSize.Width, optimalSize.Height);
                            mCamera.SetParameters(parameters);
                        }
                        catch { }
                        // TakePicture returns before the callback fires, so the HUD is dismissed
                        // here, ahead of the picture data.
                        mCamera.TakePicture(this, this, this);
                        AndHUD.Shared.Dismiss(this);
                    }
                    else
                    {
                        AndHUD.Shared.Dismiss(this);
                        alert.SetMessage("Parameters is null");
                        dialog = alert.Create();
                        dialog.Show();
                    }
                }
                catch (Exception ex)
                {
                    AndHUD.Shared.Dismiss(this);
                    alert.SetMessage(ex.Message);
                    dialog = alert.Create();
                    dialog.Show();
                }
            };

            btnReTake.Click += (b, e) =>
            {
                var alert = new AlertDialog.Builder(this);
                try
                {
                    // Only the capture button remains, restoring the state before the shot.
                    btnClick.Visibility = ViewStates.Gone;
                    btnReTake.Visibility = ViewStates.Gone;
                    btnPreView.Visibility = ViewStates.Visible;
                    // ReTake clears the photo, releases the old camera and opens a new one with
                    // a preview.
                    ChangeView(1);
                }
                catch (Exception ex)
                {
                    alert.SetMessage(ex.Message);
                    dialog = alert.Create();
                    dialog.Show();
                }
            };

        }

        /// <summary>
        /// Returns the smallest size with at least optimalPixels pixels, or the largest size if
        /// none reaches it; an empty list gives null. For example, 1920x1080 (2,073,600), 4000x3000
        /// (12,000,000) and 2592x1944 (5,038,848) yield 2592x1944.
        /// </summary>
        Android.Hardware.Camera.Size getOptimalSize(IList<Android.Hardware.Camera.Size> sizes)
        {
            Android.Hardware.Camera.Size res = null;
            int maxPixels = 0;
            foreach (Android.Hardware.Camera.Size s in sizes)
            {
                int pixels = s.Width * s.Height;

                // Below the target, any larger size replaces the current choice; once the target
                // is reached, only a smaller size that still meets it does.
                if (maxPixels < optimalPixels)
                {
                    if (pixels > maxPixels)
                    {
                        maxPixels = pixels;
                        res = s;
                    }
                }
                else if (pixels >= optimalPixels && pixels < maxPixels)
                {
                    maxPixels = pixels;
                    res = s;
                }
            }
            return res;
        }

        /// <summary>
        /// Target pixel count for getOptimalSize: 5,000,000.
        /// </summary>
        private int optimalPixels = 5 * 1000 * 1000;

        /// <summary>
        /// Type 1 rebuilds the live camera preview; any other value shows the captured photo. Both
        /// modes put the overlay on top.
        /// </summary>
        private void ChangeView(int type)
        {
            if (type == 1)
            {
                if (camera_preview != null)
                {
                    // Cleared so that Use cannot deliver the shot being retaken.
                    photo = null;
                    int arc = GetARCPic(AppData.Language, arc_type);
                    camera_preview.RemoveAllViews();
                    // The held camera is released before reopening the same id; otherwise
                    // Camera.Open can throw, and GetCameraInstance would then return null.
                    mCamera?.Release();
                    mCamera = GetCameraInstance(camera_type);
                    mPreview = new NativeCameraPreview(this, mCamera);
                    camera_preview.AddView(mPreview, 0);
                    if (rotatedBitmap != null)
                    {
                        ImageView imgDisplay = new ImageView(this);
                        imgDisplay.SetImageBitmap(rotatedBitmap);
                        camera_preview.AddView(imgDisplay, 1);
                    }
                }
            }
            else
            {
                // This branch needs a non-null photo, because it reads photo.Length;
                // OnPictureTaken sets photo before calling ChangeView(2).
                if (camera_preview != null)
                {
                    int arc = GetARCPic(AppData.Language, arc_type);
                    camera_preview.RemoveAllViews();
                    ImageView img = new ImageView(this);
                    img.SetAdjustViewBounds(true);
                    Bitmap bitmap = BitmapFactory.DecodeByteArray(photo, 0, photo.Length);
                    img.SetImageBitmap(bitmap);
                    // The still goes at index 0, where the live preview was, so the overlay stacks
                    // above it in the same way.
                    camera_preview.AddView(img, 0);
                    if (rotatedBitmap != null)
                    {
                        ImageView imgDisplay = new ImageView(this);
                        imgDisplay.SetImageBitmap(rotatedBitmap);
                        camera_preview.AddView(imgDisplay, 1);
                    }
                    AndHUD.Shared.Dismiss(this);
                    // Use and ReTake come back only once the still is on screen; the capture
                    // button stays hidden.
                    btnClick.Visibility = ViewStates.Visible;
                    btnReTake.Visibility = ViewStates.Visible;
                }
            }
        }

        /// <summary>
        /// Maps a (country_id, arc_type) pair to a mipmap overlay; callers pass AppData.Language as
        /// country_id. Country 1, 2 or 3 with arc_type 1, 2 or 3 picks the front, back or picture
        /// image of that set.
        /// </summary>
        private int GetARCPic(int country_id, int arc_type)
        {
            if (country_id == 1)
            { 
                if (arc_type == 1)
                {
                    return Resource.Mipmap.id_front;
                }
                else if (arc_type == 2)
                {
                    return Resource.Mipmap.id_back;
                }
                else if (arc_type == 3 || AppData.ARCPhotoType == (int)CameraOptions.Picture)
                {
                    return Resource.Mipmap.id_pic;
                }
            }
            if (country_id == 2)
            {
                if (arc_type == 1)
                {
                    return Resource.Mipmap.arc_front;
                }
                else if (arc_type == 2)
                {
                    return Resource.Mipmap.arc_back;
                }
                else if (arc_type == 3)
                {
                    return Resource.Mipmap.arc_pic;
                }
            }
            if (country_id == 3)
            {
                if (arc_type == 1)
                {
                    return Resource.Mipmap.pp_front;
                }
                else if (arc_type == 2)
                {
                    return Resource.Mipmap.pp_back;
                }
                else if (arc_type == 3)
                {
                    return Resource.Mipmap.pp_pic;
                }
            }
            // Any other combination gives 0.
            return 0;
        }

        /// <summary>
        /// Receives both the raw and the JPEG callback. Only non-null data is processed: it is
        /// decoded, rotated, recompressed into photo, shown by ChangeView(2), and then followed by
        /// a language-specific check dialog.
        /// </summary>
        [Obsolete]
        public void OnPictureTaken(byte[] data, Android.Hardware.Camera camera)
        {
            var alert = new AlertDialog.Builder(this);
            // Raw image data may arrive as null, and that call does nothing here.
            if (data != null)
            {
                try
                {
                    if (data == null || data.Length == 0)
                    {
                        throw new System.Exception("Data Error");
                    }
                    MemoryStream stream = new MemoryStream();
                    stream.Position = 0;
                    Bitmap bitmap = Android.Graphics.BitmapFactory.DecodeByteArray(data, 0, data.Length);

                    // Sensor JPEGs come out landscape. Rear shots turn 90 degrees to portrait;
                    // front-camera type 3 turns 270 to undo the mirrored orientation.
                    int rotate = 90;
                    if (arc_type == 3) {
                        rotate = 270;
                    }

                    // The rotation swaps the dimensions, for example 4000x3000 becomes 3000x4000.
                    bitmap = CameraActivity.rotate(bitmap, rotate);

                    bitmap.Compress(Bitmap.CompressFormat.Jpeg, 60, stream);
                    stream.Position = 0;

                    bitmap.Dispose();
                    bitmap = null;

                    // photo must be set before ChangeView(2), which decodes it.
                    photo = stream.ToArray();
                    stream.Dispose();
                    stream = null;

                    ChangeView(2);

                    string showText = "";
                    int img = 0;
                    int picId = 0;

                    // For languages other than these three, picId stays 0 and showText stays
                    // empty.
                    if (AppData.Language == (int)Languages.indonesian)
                    {
                        if (arc_type == 3) {
                            img = Resource.Layout.dialog;
                            picId = Resource.Drawable.novalid;
                            showText = "Mohon untuk cek ulang hasil foto SELFIE pegang ARC apakah wajah anda jelas dan tidak tertutup, dan pastikan anda foto selfie dengan pegang kartu ARC. Kalau foto tidak sesuai, sistem tidak akan mengaktifkan akun anda";
                        } else {
                            showText = "Mohon untuk cek ulang hasil foto ARC anda apakah jelas atau tidak (tulisan tidak boleh tertutup cahaya). Kalau foto ARC tidak jelas, sistem tidak akan mengaktifkan akun anda";
                        }
                    }
                    else if (AppData.Language == (int)Languages.vietnamese)
                    {
                        if (arc_type == 3) {
                            img = Resource.Layout.dialog2;
                            picId = Resource.Drawable.novalid2;
                            showText = "Vui lòng xác nhận khuôn mặt bạn trên ảnh rõ nét, không bị mờ, đồng thời có cầm thẻ cư trú trên tay và chụp cùng";
                        } else {
                            showText = "Vui lòng xác nhận ảnh thẻ cư trú bạn vừa chụp rõ nét, đầy đủ, không bị phản quang. Nếu ảnh thẻ cư trú không rõ nét, Alreren không thể hoàn tất quá trình xét duyệt tài khoản cho bạn";
                        }
                    }
                    else if (AppData.Language == (int)Languages.english)
                    {
                        if (arc_type == 3) {
                            img = Resource.Layout.dialog3;
                            picId = Resource.Drawable.novalid3;
                            showText = "Please make sure that your face on the photo is clear, and selfie with ARC";
                        } else {
                            showText = "Please make sure that the words of the photo is clear, if unclear, we will not be able to complete the account review process";
                        }
                    }
                    // arc_type 3 gets an image-only dialog with an OK button; the other types get
                    // a text message.
                    if (arc_type == 3) {
                        ImageView imgView = new ImageView(this);
                        imgView.SetImageResource(picId);
                        alert.SetView(imgView);
                        alert.SetPositiveButton("Ok", (senderAlert, args) =>
                        {
                            dialog.Dismiss();
                        });
                    } else {
                        alert.SetMessage(showText);
                    }
                    dialog = alert.Create();
                    dialog.Show();
                }
                catch (Exception ex)
                {
                    // Any decode, rotate or compress failure is reported as a plain alert, and
                    // photo keeps its previous value when the failure comes before the assignment.
                    alert.SetMessage(ex.Message);
                    dialog = alert.Create();
                    dialog.Show();
                }
            }
        }

        /// <summary>
        /// Rotates about the origin over the full source rectangle; CreateBitmap shifts the result
        /// so it fits, and for 90 or 270 degrees width and height swap.
        /// </summary>
        public static Bitmap rotate(Bitmap bitmap, int degree)
        {
            int w = bitmap.Width;
            int h = bitmap.Height;

            Matrix mtx = new Matrix();
            mtx.SetRotate(degree);

            return Bitmap.CreateBitmap(bitmap, 0, 0, w, h, mtx, false);
        }

        /// <summary>
        /// True only when the package manager reports the camera feature.
        /// </summary>
        private bool CheckCameraHardware()
        {
            if (PackageManager.HasSystemFeature(PackageManager.FeatureCamera))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns null instead of throwing when Camera.Open raises a Java exception, for example
        /// when the id is already in use.
        /// </summary>
        private Android.Hardware.Camera GetCameraInstance(int camera_type)
        {
            Android.Hardware.Camera camera = null;
            try
            {
                camera = Android.Hardware.Camera.Open(camera_type);
            }
            catch (Java.Lang.Exception)
            {
            }
            return camera;
        }

        /// <summary>
        /// Runs the same rotate-and-compress step as OnPictureTaken at quality 100, then either
        /// completes the byte result or uploads the JPEG and completes the name result.
        /// </summary>
        public class BitmapHelper
        {
            private Activity context;
            private byte[] data;
            private int arc_type;
            private string mode;

            public BitmapHelper(byte[] data, Activity context, int arc_type, string mode)
            {
                this.context = context;
                this.data = data;
                this.arc_type = arc_type;
                this.mode = mode;
            }

            public void Run()
            {
                // The loading dialog is disposed by the using block even when one of the throws
                // below escapes.
                using (var dialog = UserDialogs.Instance.Loading(("處理中...."), null, null, true))
                {
                    if (data == null || data.Length == 0)
                    {
                        throw new System.Exception("Data Error");
                    }
                    System.IO.MemoryStream stream = new System.IO.MemoryStream();
                    stream.Position = 0;
                    Bitmap bitmap = Android.Graphics.BitmapFactory.DecodeByteArray(data, 0, data.Length);
                    int rotate = 90;
                    if (arc_type == 3)
                    {
                        rotate = 270;
                    }

                    bitmap = CameraActivity.rotate(bitmap, rotate);

                    bitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);
                    // The position is reset so that the upload reads the JPEG from its start.
                    stream.Position = 0;

                    bitmap.Dispose();
                    bitmap = null;

                    // Mode "byte" returns the bytes directly; any other mode uploads.
                    if (mode == "byte")
                    {
                        var _data = stream.ToArray();
                        stream.Dispose();
                        stream = null;
                        MainActivity.Instance.TakeImageBytesTaskCompletionSource.SetResult(_data);
                        context.Finish();
                    }
                    else
                    {
                        // upload
                        var azureService = new BelveVel.Service.AzureService();
                        // A random GUID with the arc_type suffix, for example "<guid>_2.jpg",
                        // names the blob and is also the result returned on success.
                        string arc_img = string.Format("{0}_{1}.jpg", Guid.NewGuid().ToString(), arc_type);
                        // A failed upload throws a localized message, with English as the
                        // fallback, and neither TaskCompletionSource is completed.
                        if (!azureService.UploadImage(stream, arc_img))
                        {
                            var msg = "";
                            switch (AppData.Language)
                            {
                                case (int)Languages.indonesian:
                                    msg = "Foto yang anda upload tidak berhasil karena masalah jaringan internet";
                                    break;
                                case (int)Languages.vietnamese:
                                    msg = "Do mạng Internet của bạn bị lỗi dẫn đến quá trình tải ảnh lên hệ thống thất bại";
                                    break;
                                case (int)Languages.english:
                                    msg = "The photo you uploaded may fail due to the internet problems";
                                    break;
                                default:
                                    msg = "The photo you uploaded may fail due to the internet problems";
                                    break;
                            }
                            throw new Exception(msg);
                        }
                        MainActivity.Instance.TakeImageTaskCompletionSource.SetResult(arc_img);
                        context.Finish();
                    }
                }
            }
        }

        /// <summary>
        /// No action on the shutter event; the method exists to satisfy IShutterCallback.
        /// </summary>
        public void OnShutter()
        {
        }

        /// <summary>
        /// Empty surface handlers.
        /// </summary>
        public void SurfaceChanged(ISurfaceHolder holder, [GeneratedEnum] Android.Graphics.Format format, int width, int height)
        {
        }

        public void SurfaceCreated(ISurfaceHolder holder)
        {
        }

        public void SurfaceDestroyed(ISurfaceHolder holder)
        {
        }
    }
}
