/*
 * Shows a downloaded image in a window sized to fit the work area, with rotate, fit-toggle, save,
 * copy and drag-out actions. The constructor sets the title and icon from the preview data.
 * Window_Loaded computes the size caps, hooks the native window procedure for horizontal scrolling
 * and starts the download. The completion handler keeps the raw bytes in _previewImageStream,
 * detects the format, writes the image size back into the preview data and resizes the window.
 * Save, drag and rotate read that shared state afterwards, so they depend on a finished download.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shell;

namespace Soarer
{
    public partial class ImagePreviewWindow : Window
    {
        /// <summary>
        /// Supplies URL, title text, icon and ids; its Size is written after a download and read
        /// again when resizing or rotating.
        /// </summary>
        private Soarer.Twitter.ImagePreviewData _previewData;
        /// <summary>
        /// Holds the single rotation animation, built once in InitializeAnimation and restarted by
        /// each RotateImage.
        /// </summary>
        private Storyboard _rotativeStoryboard = new Storyboard();
        /// <summary>
        /// Caps on the displayed image size, set in Window_Loaded to two thirds of the work area
        /// width and three quarters of its height.
        /// </summary>
        private double _maxWidth;
        private double _maxHeight;
        private ImageHelper.ImageFormat _previewImageFormat;
        /// <summary>
        /// Raw downloaded bytes, used as the bitmap source and again as file contents for saving
        /// and dragging out.
        /// </summary>
        private MemoryStream _previewImageStream;
        private DoubleAnimation _imageAnimation;
        /// <summary>
        /// Zero until the first failed download, after which one retry is made and a further
        /// failure is final.
        /// </summary>
        private int _retryCount = 0;

        public ImagePreviewWindow(Soarer.Twitter.ImagePreviewData previewData)
        {
            InitializeComponent();
            // The animation must exist before any rotate menu item can run; its target is looked
            // up by name only when the storyboard begins.
            InitializeAnimation();
            _previewData = previewData;
            // Newlines become spaces so multi-line text fits on the single title bar line.
            Title = _previewData.Text.Replace("\n", " ");
            Icon = _previewData.Icon;
            if (Icon != null) RenderOptions.SetBitmapScalingMode(Icon, BitmapScalingMode.HighQuality);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var rect = Soarer.ApplicationHelper.GetWorkArea(this);
            // Example: a 1920 by 1040 work area gives caps of 1280 by 780.
            _maxWidth = rect.Width * 2.0 / 3.0;
            _maxHeight = rect.Height * 3.0 / 4.0;
            // A zero width means no size is known yet, so the window keeps its default bounds
            // until the download completes.
            if (_previewData.Size.Width != 0) SetDesktopBounds(_previewData.Size);
            // The native handle exists only once the window is loaded, so the hook is added here
            // rather than in the constructor.
            var wnd = HwndSource.FromHwnd((new WindowInteropHelper(this)).Handle);
            wnd.AddHook(WndProc);
            LoadImage();
        }

        private void LoadImage()
        {
            using (var wc = new WebClient())
            {
                wc.DownloadDataCompleted += wc_DownloadDataCompleted;
                // The completion event is raised on the captured UI context, so the handler can
                // update controls directly.
                wc.DownloadDataAsync(new Uri(_previewData.Url));
            }
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            const int WM_MOUSEHWHEEL = 0x020E;
            if (msg == WM_MOUSEHWHEEL)
            {
                // 左右ホイール
                var delta = HiWord(wParam.ToInt32());
                // The signed high word of wParam is the tilt distance, positive to the right; it
                // is added as is, so one notch of 120 moves the offset by 120.
                ScrollViewer.ScrollToHorizontalOffset(ScrollViewer.HorizontalOffset + delta);
                handled = true;
            }

            const int WM_HSCROLL = 0x0114;
            if (msg == WM_HSCROLL)
            {
                const int SB_LINELEFT = 0;
                const int SB_LINERIGHT = 1;
                // Only the line codes step, by 12 either way; page, thumb and end-scroll codes
                // move nothing.
                var code = LoWord(wParam.ToInt32());
                if (code == SB_LINELEFT || code == SB_LINERIGHT)
                {
                    var delta = (code == SB_LINELEFT) ? -12 : 12;
                    ScrollViewer.ScrollToHorizontalOffset(ScrollViewer.HorizontalOffset + delta);
                    handled = true;
                }
            }

            // Returning zero with handled set marks the message consumed; with handled left false
            // WPF ignores the return value and default processing runs.
            return (IntPtr)0;
        }

        protected short LoWord(long input)
        {
            // Keeps the low 16 bits and reinterprets them as signed, e.g. 0x00010001 gives 1.
            return unchecked((short)(input& 0xFFFF));
        }

        protected short HiWord(long input)
        {
            // Callers pass an int, so the shift carries the sign: 0xFF880000 becomes -120 after
            // truncation to short.
            return unchecked((short)(input >> 16));
        }

        private void wc_DownloadDataCompleted(object sender, DownloadDataCompletedEventArgs e)
        {
            // A null argument and any download error are both treated as failure.
            if (e == null || e.Error != null)
            {
                if (_retryCount == 0)
                {
                    // The first failure retries with ":orig" swapped for ":large"; if the URL has
                    // no ":orig" the same URL is tried once more.
                    _previewData.Url = _previewData.Url.Replace(":orig", ":large");
                    _retryCount++;
                    LoadImage();
                }
                else
                {
                    // A second failure stops retrying and leaves the status text as the only
                    // feedback.
                    StatusImage.Visibility = Visibility.Collapsed;
                    StatusTextBlock.Text = "読み込み失敗";
                }
                return;
            }
            // The stream stays referenced after loading because save and drag-out read it later.
            _previewImageStream = new MemoryStream(e.Result);
            var image = new BitmapImage();
            image.BeginInit();
            image.StreamSource = _previewImageStream;
            image.EndInit();
            PreviewImage.Source = image;
            _previewImageFormat = ImageHelper.GetImageFormat(e.Result);
            // BitmapImage Width and Height are in device-independent units, and this size drives
            // every later resize and rotation.
            _previewData.Size = new Size(image.Width, image.Height);
            SetDesktopBounds(image.Width, image.Height);
            StatusImage.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Shrinks the size to fit the caps keeping its aspect ratio, never enlarging, then adds
        /// frame thickness and centres the result in the work area. Example with caps 1280 by 780:
        /// 1000 by 1500 exceeds only in height and becomes 520 by 780.
        /// </summary>
        private Rect GetAdjustedWindowRectangle(Size size)
        {
            var imageSize = new Size();
            var WExceed = _maxWidth < size.Width;
            var HExceed = _maxHeight < size.Height;

            if (!WExceed && !HExceed)
            {
                imageSize = size;
            }
            else if (WExceed && !HExceed)
            {
                imageSize = new Size(_maxWidth, size.Height * _maxWidth / size.Width);
            }
            else if (!WExceed && HExceed)
            {
                imageSize = new Size(size.Width * _maxHeight / size.Height, _maxHeight);
            }
            else
            {
                // When both sides exceed, fitting the width is tried first; e.g. 2000 by 1000
                // gives height 640, within 780, so 1280 by 640 is used, otherwise the height is
                // fitted instead.
                var usedHeight = size.Height * _maxWidth / size.Width;
                if (usedHeight > _maxHeight)
                {
                    imageSize = new Size(size.Width * _maxHeight / size.Height, _maxHeight);
                }
                else
                {
                    imageSize = new Size(_maxWidth, size.Height * _maxWidth / size.Width);
                }
            }

            var workArea = Soarer.ApplicationHelper.GetWorkArea(this);
            var rect = new Rect();
            double borderWidth = SystemParameters.ResizeFrameVerticalBorderWidth;
            double borderHeight = SystemParameters.ResizeFrameHorizontalBorderHeight;
            double captionHeight = SystemParameters.CaptionHeight;
            // Frame thickness is added so the client area, not the outer window, matches
            // imageSize.
            rect.Width = imageSize.Width + borderWidth * 2;	// 縦枠×2
            rect.Height = imageSize.Height + borderHeight * 2 + captionHeight + 1;	//横枠×2+タイトルバー
            // Centres in the work area; e.g. left 0, width 1920 and window width 1296 give X of
            // 312.
            rect.X = (workArea.Width - rect.Width) / 2 + workArea.Left;
            rect.Y = (workArea.Height - rect.Height) / 2 + workArea.Top;
            return rect;
        }

        private Rect GetAdjustedWindowSize(double width, double height)
        {
            return GetAdjustedWindowRectangle(new Size(width, height));
        }

        private void SetDesktopBounds(Size size)
        {
            var rect = GetAdjustedWindowRectangle(size);
            Width = rect.Width;
            Height = rect.Height;
            Left = rect.X;
            Top = rect.Y;
        }

        private void SetDesktopBounds(double width, double height)
        {
            SetDesktopBounds(new Size(width, height));
        }

        private void SaveAsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var sfd = new Microsoft.Win32.SaveFileDialog();
            sfd.OverwritePrompt = true;
            sfd.Title = "保存";
            var filter = "";
            // Unrecognised formats get no type-specific entry, leaving only the all-files filter.
            switch (_previewImageFormat)
            {
                case ImageHelper.ImageFormat.Bitmap:
                    filter = "ビットマップ (*.bmp;*.dib)|*.bmp;*.dib|";
                    break;
                case ImageHelper.ImageFormat.Gif:
                    filter = "GIF (*.gif)|*.gif|";
                    break;
                case ImageHelper.ImageFormat.Png:
                    filter = "PNG (*.png)|*.png|";
                    break;
                case ImageHelper.ImageFormat.Jpeg:
                    filter = "JPEG (*.jpg;*.jpeg;*.jpe;*.jfif)|*.jpg;*.jpeg;*.jpe;*.jfif|";
                    break;
                case ImageHelper.ImageFormat.Tiff:
                    filter = "TIFF (*.tif;*.tiff)|*.tif;*.tiff|";
                    break;
            }
            sfd.DefaultExt = ImageHelper.GetExtension(_previewImageFormat);
            sfd.Filter = filter + "すべてのファイル (*.*)|*.*";
            sfd.InitialDirectory = "Shell:Desktop"; // デスクトップ
            sfd.FileName = _previewData.Id; // ファイル名

            // The dialog reopens after a write error so another path can be chosen; cancelling
            // leaves the loop.
            while (true)
            {
                var result = sfd.ShowDialog(this);
                if (result == false) return;
                try
                {
                    // Writes the original downloaded bytes without re-encoding, so the file keeps
                    // its source format whatever extension is chosen.
                    System.IO.File.WriteAllBytes(sfd.FileName, _previewImageStream.ToArray());
                }
                catch (System.Exception ex)
                {
                    Soarer.MessageBoxHelper.Show(this, sfd.Title, ex.Message, null, MessageBoxButton.OK, MessageBoxImage.Hand);
                    continue;
                }
                break;
            }
        }

        private void CopyMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Copies the displayed bitmap as image data rather than the raw file bytes.
            Clipboard.SetData(DataFormats.Bitmap, PreviewImage.Source);
        }

        private void CopyUrlMenuItem_Click(object sender, RoutedEventArgs e)
        {
            Clipboard.SetText(_previewData.PageUrl);
        }

        private void RotateRightMenuItem_Click(object sender, RoutedEventArgs e)
        {
            RotateImage(90);
        }

        private void RotateLeftMenuItem_Click(object sender, RoutedEventArgs e)
        {
            RotateImage(-90);
        }

        private void InitializeAnimation()
        {
            // A 600 ms quartic-eased animation with no From value, so each run starts at the
            // current angle.
            var duration = new Duration(TimeSpan.FromMilliseconds(600));
            _imageAnimation = new DoubleAnimation(0, duration);
            _imageAnimation.EasingFunction = new QuarticEase();
            Storyboard.SetTargetProperty(_imageAnimation, new PropertyPath(RotateTransform.AngleProperty));
            Storyboard.SetTargetName(_imageAnimation, "PreviewImageTransform");
            _rotativeStoryboard.Children.Add(_imageAnimation);
        }

        #region 回転処理

        private void RotateImage(double angle)
        {
            Rect rect;
            // An odd multiple of 90 degrees leaves the image sideways, so width and height swap
            // before fitting: 0+90 gives 90 and swaps, 90+90 gives 180 and does not, and Math.Abs
            // makes -270 swap as well.
            if (Math.Abs(PreviewImageTransform.Angle + angle) % 180 != 90)
                rect = GetAdjustedWindowSize(_previewData.Size.Width, _previewData.Size.Height);
            else
                rect = GetAdjustedWindowSize(_previewData.Size.Height, _previewData.Size.Width);
            // The angle accumulates without wrapping, e.g. four right turns end at 360.
            _imageAnimation.To = PreviewImageTransform.Angle + angle;
            Left = rect.X;
            Top = rect.Y;
            Width = rect.Width;
            Height = rect.Height;
            // The animation holds its end value by default, so Angle keeps the new value for the
            // next RotateImage to build on.
            _rotativeStoryboard.Begin(this);
        }

        #endregion

        private void PreviewImage_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Right-button presses leave the display mode unchanged.
            if (e.RightButton == MouseButtonState.Pressed) return;
            // Toggles between natural size with scroll bars and fitting the viewport.
            if (PreviewImage.Stretch == Stretch.None)
            {
                ScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                ScrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                // Binding to the enclosing ScrollViewer viewport makes the fitted image follow
                // window resizing.
                var viewportWidthBinding = new Binding
                {
                    Path = new PropertyPath(ScrollViewer.ViewportWidthProperty),
                    RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(ScrollViewer), 1)
                };
                var viewportHeightBinding = new Binding
                {
                    Path = new PropertyPath(ScrollViewer.ViewportHeightProperty),
                    RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(ScrollViewer), 1)
                };
                PreviewImage.Stretch = Stretch.Uniform;
                PreviewImage.SetBinding(Image.WidthProperty, viewportWidthBinding);
                PreviewImage.SetBinding(Image.HeightProperty, viewportHeightBinding);
            }
            else
            {
                ScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                ScrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                PreviewImage.Stretch = Stretch.None;
                // NaN restores automatic sizing, and setting a local value also replaces the
                // viewport bindings.
                PreviewImage.Width = double.NaN;
                PreviewImage.Height = double.NaN;
            }
        }

        private void ImageMouseMove(object sender, MouseEventArgs e)
        {
            // Any mouse move while the left button is held starts a drag.
            if (Mouse.LeftButton != MouseButtonState.Pressed) return;
            var ds = new MemoryStream();
            // The descriptor group begins with a 4-byte count of descriptors, here one, followed
            // by the descriptor itself.
            ds.Write(BitConverter.GetBytes(1), 0, 4);
            // A FILETIME counts 100-nanosecond ticks since 1601 UTC, split below into high and low
            // 32-bit halves.
            long Time = DateTime.Now.ToFileTimeUtc();
            FILEDESCRIPTORW fd = new FILEDESCRIPTORW()
            {
                FileName = _previewData.Id + ImageHelper.GetExtension(_previewImageFormat),
                LastWriteTime = new System.Runtime.InteropServices.ComTypes.FILETIME
                {
                    dwHighDateTime = (int)(Time >> 32),
                    dwLowDateTime = (int)(Time & 0xFFFFFFFF)
                },
                FileSizeHigh = (uint)(_previewImageStream.Length >> 32),
                FileSizeLow = (uint)(_previewImageStream.Length & 0xFFFFFFFF),
                Flags = 0x4060, // FD_WRITESTIME | FD_FILESIZE | FD_PROGRESSUI
            };
            // The struct is marshalled to unmanaged memory only to obtain its native byte layout,
            // which is copied back into a managed buffer.
            int fileDesriptorSize = Marshal.SizeOf(fd);
            IntPtr ptr = Marshal.AllocHGlobal(fileDesriptorSize);
            Marshal.StructureToPtr(fd, ptr, true);
            byte[] fdBuffer = new byte[fileDesriptorSize];
            Marshal.Copy(ptr, fdBuffer, 0, fileDesriptorSize);
            Marshal.FreeHGlobal(ptr);
            ds.Write(fdBuffer, 0, fdBuffer.Length);
            var data = new DataObject();
            // The shell reads these two named formats together: the descriptor gives name, size
            // and time, and FileContents gives the bytes.
            data.SetData("FileGroupDescriptorW", ds);
            data.SetData("FileContents", _previewImageStream);
            // Blocks until the drop completes or is cancelled.
            DragDrop.DoDragDrop(PreviewImage, data, DragDropEffects.Copy);
        }
    }
}
