/*
 * Sends images to a printer, either as a DICOM Basic Grayscale Print session over the network or
 * by drawing them through a local Windows printer, and can query a remote printer's status. Print
 * lays the datasets into a film session with as many film boxes as the display format needs. It
 * then either drives a PrintDocument page by page through the drawing helpers or hands the session
 * to PrintFilmSession. That method queues every request on one client and sends them together,
 * with a shared cancellation source that any failed response triggers.
 */
namespace DicomLibrary
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Printing;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Media.Imaging;
    using Dicom;
    using Dicom.Imaging;
    using Dicom.Imaging.Mathematics;
    using Dicom.Network;
    using Dicom.Network.Client;
    using Dicom.Printing;

    public static class PrintScu
	{
		public delegate void PrinterInformationResponseDelegate(RemoteDicomNode remoteNode, PrinterInformation response);

		/// <summary>
		/// Trim inset of 0.2 cm in hundredths of an inch, the unit the page is drawn in: 0.2 × 100
		/// / 2.54 ≈ 7.87 units taken off each side.
		/// </summary>
		private const float BORDER = 0.2f * 100f / 2.54f;

        /// <summary>
        /// Asks a remote printer for its status with one N-GET on the well-known Printer SOP
        /// instance. A failed or dataset-less reply surfaces as a DicomNetworkException from the
        /// returned task.
        /// </summary>
        public static async Task<PrinterInformation> QueryPrinterInformation(
            LocalDicomNode localNode,
            RemoteDicomNode remoteNode,
            CancellationToken cancellation = default(CancellationToken))
        {
            if (localNode == null)
            {
                throw new ArgumentNullException("localNode");
            }
            if (remoteNode == null)
            {
                throw new ArgumentNullException("remoteNode");
            }

            var request = new DicomNGetRequest(DicomUID.Printer, DicomUID.PrinterInstance);

            var client = new DicomClient(
                remoteNode.Host, remoteNode.Port,
                false, localNode.AeTitle, remoteNode.AeTitle);

            var printerInformation = new PrinterInformation();
            printerInformation.SetEmptyTags();
            request.Dataset = printerInformation.Dataset;

            await client.AddRequestAsync(request);

            var task = new TaskCompletionSource<PrinterInformation>();
            // The handler is attached after queuing but before SendAsync, which is where the
            // request goes out, so it is in place for the reply.
            request.OnResponseReceived = (rq, rp) =>
                {
                    if (rp.Status.State == DicomState.Success && rp.HasDataset)
                    {
                        task.SetResult(new PrinterInformation(rp.Dataset));
                    }
                    else
                    {
                        task.SetException(
                            new DicomNetworkException(string.Format("Failed or empty response {0}.", rp.Status))
                        );
                    }
                };

            await client.SendAsync(cancellation, DicomClientCancellationMode.ImmediatelyReleaseAssociation);
            // Any reply has already settled the task by now, so this only takes effect when none
            // arrived, for example after cancellation; the await below then throws
            // TaskCanceledException.
            task.TrySetCanceled();

            return await task.Task;
        }

        /// <summary>
        /// Prints through the named Windows printer when regularPrinter is set, otherwise over
        /// DICOM to remoteNode. remoteNode may be null only when regularPrinter is given, and an
        /// empty image list is rejected like a null one.
        /// </summary>
        public static async Task<bool> Print(
            LocalDicomNode localNode,
            RemoteDicomNode remoteNode,
            PrintProperties properties,
            IList<DicomDataset> imageDatasets,
            string regularPrinter)
        {
            if (localNode == null)
            {
                throw new ArgumentNullException("localNode");
            }
            if (properties == null)
            {
                throw new ArgumentNullException("properties");
            }
            if (imageDatasets == null || imageDatasets.Count == 0)
            {
                throw new ArgumentNullException("imageDatasets");
            }
            if (remoteNode == null && string.IsNullOrWhiteSpace(regularPrinter))
            {
                throw new ArgumentNullException("remoteNode");
            }

            // This is the number of images divided by the cells per film, rounded up: with
            // STANDARD\2,3 (6 cells) and 14 images this is 3 film boxes. Zero means the display
            // format was empty or not recognized.
            var filmBoxCount = CalculateRequiredFilmBoxNumber(
                properties.ImageDisplayFormat, imageDatasets.Count);
            if (filmBoxCount == 0)
            {
                throw new ArgumentOutOfRangeException("filmBoxCount");
            }

            var imagesPerFilmBox = CalculateImagesPerFilmBoxNumber(properties.ImageDisplayFormat);
            if (imagesPerFilmBox == 0)
            {
                throw new ArgumentOutOfRangeException("imagesPerFilmBox");
            }

            var filmSession = new FilmSession(DicomUID.BasicFilmSession)
            {
                FilmSessionLabel = properties.FilmSessionLabel,
                MediumType = properties.MediumType,
                NumberOfCopies = properties.NumberOfCopies,
                FilmDestination = properties.FilmDestination
            };

            for (var i = 0; i < filmBoxCount; i++)
            {
                var filmBox = new FilmBox(filmSession)
                {
                    ImageDisplayFormat = properties.ImageDisplayFormat,
                    FilmOrientation = properties.FilmOrientation,
                    FilmSizeID = properties.FilmSizeID,
                    MagnificationType = properties.MagnificationType,
                    BorderDensity = properties.BorderDensity,
                    EmptyImageDensity = properties.EmptyImageDensity,
                    MinDensity = properties.MinDensity,
                    MaxDensity = properties.MaxDensity,
                    SmoothingType = properties.SmoothingType,
                    Illumination = properties.Illumination,
                    ReflectedAmbientLight = properties.ReflectedAmbientLight,
                    RequestedResolutionID = properties.RequestedResolutionID
                };

                filmBox.Initialize();
                // A blank resolution ID is removed from the film box dataset instead of being sent
                // as an empty value.
                if (string.IsNullOrWhiteSpace(properties.RequestedResolutionID))
                {
                    filmBox.Remove(DicomTag.RequestedResolutionID);
                }
                filmSession.BasicFilmBoxes.Add(filmBox);

                int j = 0;
                // Image boxes are filled from position imagesPerFilmBox × i + j: with 6 per film,
                // film 2 takes images 12 to 17, and with 14 images its last four boxes stay
                // without an ImageSequence.
                foreach (var imageBox in filmBox.BasicImageBoxes)
                {
                    if (imagesPerFilmBox * i + j < imageDatasets.Count)
                    {
                        var ds = imageDatasets[imagesPerFilmBox * i + j];
                        imageBox.ImageSequence = ds;
                    }
                    j++;
                }
            }

            if (!string.IsNullOrWhiteSpace(regularPrinter))
            {
                using var printDocument = new PrintDocument();
                printDocument.PrinterSettings.PrinterName = regularPrinter;
                if (!printDocument.PrinterSettings.IsValid)
                {
                    throw new ArgumentOutOfRangeException(nameof(regularPrinter));
                }
                printDocument.DefaultPageSettings.Landscape = properties.FilmOrientation == "LANDSCAPE";

                int pageIndex = 0;
                // The lambda captures pageIndex and passes it by reference, so each PrintPage
                // event advances the same counter and prints the next film box as one page.
                printDocument.PrintPage += (s, e) => PrintDocumentOnPrintPage(s, e, filmSession, ref pageIndex);

                printDocument.Print();
                return true;
            }

            return await PrintFilmSession(localNode, remoteNode, filmSession);
        }

        /// <summary>
        /// Draws film box pageIndex onto the current page and moves the index on; HasMorePages
        /// stays false after the last box, so three film boxes give exactly three pages.
        /// </summary>
        private static void PrintDocumentOnPrintPage(
            object sender,
            PrintPageEventArgs e,
            FilmSession filmSession,
            ref int pageIndex)
        {
            // The full page bounds are used, and the printer's horizontal dpi serves as the
            // resolution for both axes.
            Print(
                filmSession.BasicFilmBoxes[pageIndex++],
                e.Graphics,
                e.PageSettings.Bounds,
                e.PageSettings.PrinterResolution.X);
            if (pageIndex >= filmSession.BasicFilmBoxes.Count)
            {
                return;
            }
            e.HasMorePages = true;
        }

        private static RectF ToRectF(Rectangle rectangle)
        {
            return new RectF(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
        }

        /// <summary>
        /// Splits the display format on backslash and comma, so STANDARD\2,3 becomes STANDARD, 2,
        /// 3, and lets the matching FilmBox layout helper cut the bounds into one rectangle per
        /// cell. Any other format type throws; image box i is drawn into rectangle i.
        /// </summary>
        public static void Print(FilmBox filmBox, Graphics graphics, Rectangle marginBounds, int imageResolution)
        {
            var imageDisplayFormat = filmBox.ImageDisplayFormat.Split(new[] { '\\', ',' });
            if (imageDisplayFormat.Length == 0)
            {
                return;
            }

            RectF[] boxes = null;
            if (imageDisplayFormat[0] == "STANDARD")
            {
                boxes = FilmBox.PrintStandardFormat(imageDisplayFormat, ToRectF(marginBounds));
            }
            else if (imageDisplayFormat[0] == "ROW")
            {
                boxes = FilmBox.PrintRowFormat(imageDisplayFormat, ToRectF(marginBounds));
            }
            else if (imageDisplayFormat[0] == "COL")
            {
                boxes = FilmBox.PrintColumnFormat(imageDisplayFormat, ToRectF(marginBounds));
            }
            if (boxes == null)
            {
                throw new InvalidOperationException("ImageDisplayFormat " + filmBox.ImageDisplayFormat + " invalid");
            }

            for (var i = 0; i < filmBox.BasicImageBoxes.Count; i++)
            {
                Print(filmBox.BasicImageBoxes[i], graphics, boxes[i], imageResolution);
            }
        }

        /// <summary>
        /// Paints one image box: the background fill first, then frame 0 of its pixel data fitted
        /// into the box, inset by BORDER when the film box trims. The graphics state is restored at
        /// the end so nothing set here carries over to the next box.
        /// </summary>
        public static void Print(ImageBox imageBox, Graphics graphics, RectF box, int imageResolution)
        {
            var state = graphics.Save();

            FillBox(imageBox.FilmBox, box, graphics);

            var innerBox = box;
            if (imageBox.FilmBox.Trim == "YES")
            {
                innerBox.Inflate(-BORDER, -BORDER);
            }

            if (imageBox.ImageSequence != null && imageBox.ImageSequence.Contains(DicomTag.PixelData))
            {
                Image bitmap = null;
                try
                {
                    var image = new DicomImage(imageBox.ImageSequence, 0);
                    bitmap = BitmapFromSource(image.RenderImage().AsWriteableBitmap());
                    DrawBitmap(graphics, innerBox, bitmap, imageResolution, imageBox.FilmBox.EmptyImageDensity);
                }
                finally
                {
                    bitmap?.Dispose();
                }
            }
            graphics.Restore(state);
        }

        /// <summary>
        /// Converts a WPF bitmap to a GDI+ Bitmap by encoding it as BMP in memory and decoding it.
        /// The result is copied into a new Bitmap because a GDI+ Bitmap read from a stream needs
        /// that stream for its lifetime, and this one is disposed on return.
        /// </summary>
        private static Bitmap BitmapFromSource(BitmapSource bitmapsource)
        {
            Bitmap bitmap;
            using (var outStream = new MemoryStream())
            {
                var enc = new BmpBitmapEncoder();
                enc.Frames.Add(BitmapFrame.Create(bitmapsource));
                enc.Save(outStream);
                using (var decoded = new Bitmap(outStream))
                {
                    bitmap = new Bitmap(decoded);
                }
            }

            return bitmap;
        }

        /// <summary>
        /// Blacks out the cell only when EmptyImageDensity is BLACK; with a WHITE border and
        /// trimming on, the black area is inset by BORDER so a white margin remains. Any other
        /// density leaves the page untouched.
        /// </summary>
        private static void FillBox(FilmBox filmBox, RectF box, Graphics graphics)
        {
            if (filmBox.EmptyImageDensity == "BLACK")
            {
                var innerBox = box;
                if (filmBox.BorderDensity == "WHITE" && filmBox.Trim == "YES")
                {
                    innerBox.Inflate(-BORDER, -BORDER);
                }

                using (var brush = new SolidBrush(Color.Black))
                {
                    graphics.FillRectangle(brush, innerBox.X, innerBox.Y, innerBox.Width, innerBox.Height);
                }
            }
        }

        /// <summary>
        /// Fits the bitmap into box, keeping its aspect ratio, and centers it. Its size in
        /// hundredths of an inch is 100 × pixels / dpi in integer arithmetic, so a 600-pixel width
        /// at 300 dpi gives 200; imageResolution must not be zero.
        /// </summary>
        private static void DrawBitmap(Graphics graphics, RectF box, Image bitmap, int imageResolution, string emptyImageDensity)
        {
            var width = 100 * bitmap.Width / imageResolution;
            var height = 100 * bitmap.Height / imageResolution;
            double scale = Math.Min(box.Height / height, box.Width / width);

            if (scale > 1)
            {
                // resample image to device dpi but still prohibit up scaling
                var w = (int)(imageResolution * box.Width / 100f);
                var h = (int)(imageResolution * box.Height / 100f);
                // For a 400 × 300 box at 300 dpi the offscreen bitmap is 1200 × 900; a 600 × 600
                // image then scales by min(900/600, 1200/600) = 1.5 to 900 × 900 at x = 150, y =
                // 0, and the result is drawn back into the box.
                using (var resample = new Bitmap(w, h))
                {
                    resample.SetResolution(imageResolution, imageResolution);

                    using (var gfx = Graphics.FromImage(resample))
                    {
                        gfx.InterpolationMode = InterpolationMode.Bicubic;
                        gfx.SmoothingMode = SmoothingMode.AntiAlias;

                        if (emptyImageDensity == "BLACK")
                        {
                            using (var brush = new SolidBrush(Color.Black))
                            {
                                gfx.FillRectangle(brush, 0, 0, w, h);
                            }
                        }

                        scale = Math.Min((double)h / bitmap.Height, (double)w / bitmap.Width);
                        var x = (float)((w - bitmap.Width * scale) / 2);
                        var y = (float)((h - bitmap.Height * scale) / 2);
                        var ww = (float)(bitmap.Width * scale);
                        var hh = (float)(bitmap.Height * scale);
                        gfx.DrawImage(bitmap, x, y, ww, hh);

                        graphics.DrawImage(resample, box.X, box.Y, box.Width, box.Height);
                    }
                }
            }
            else
            {
                // A scale of at most 1 shrinks in place: an 800 × 600 image in a 400 × 400 box
                // gets min(400/600, 400/800) = 0.5, so it is drawn 400 × 300 with a top offset of
                // 50.
                var x = box.X + (float)(box.Width - width * scale) / 2;
                var y = box.Y + (float)(box.Height - height * scale) / 2;
                var w = (float)(width * scale);
                var h = (float)(height * scale);

                graphics.DrawImage(bitmap, x, y, w, h);
            }
        }

        /// <summary>
        /// Creates the film session, then for each film box creates it, sets each image box, prints
        /// it and deletes it, and finally deletes the session. All requests are queued first and go
        /// out in one SendAsync call.
        /// </summary>
        private static async Task<bool> PrintFilmSession(
            LocalDicomNode localNode,
            RemoteDicomNode remoteNode,
            FilmSession session)
        {
            var client = new DicomClient(remoteNode.Host, remoteNode.Port, false, localNode.AeTitle, remoteNode.AeTitle);
            // One outstanding operation each way keeps requests in queue order, so each film box's
            // N-CREATE response is handled before its image box N-SETs are sent.
            client.NegotiateAsyncOps(1, 1);

            var presentationContext = new DicomPresentationContext(0, DicomUID.BasicGrayscalePrintManagementMeta);
            presentationContext.AddTransferSyntax(DicomTransferSyntax.ExplicitVRLittleEndian);
            presentationContext.AddTransferSyntax(DicomTransferSyntax.ImplicitVRLittleEndian);
            client.AdditionalPresentationContexts.Add(presentationContext);

            presentationContext = new DicomPresentationContext(0, DicomUID.Printer);
            presentationContext.AddTransferSyntax(DicomTransferSyntax.ExplicitVRLittleEndian);
            presentationContext.AddTransferSyntax(DicomTransferSyntax.ImplicitVRLittleEndian);
            client.AdditionalPresentationContexts.Add(presentationContext);

            var filmSessionRequest = new DicomNCreateRequest(session.SOPClassUID, session.SOPInstanceUID) { Dataset = session };
            await client.AddRequestAsync(filmSessionRequest).ConfigureAwait(false);

            // Shared by every response callback below; a failure cancels it, which both stops
            // SendAsync and decides the return value.
            var cancelPrinting = new CancellationTokenSource();
            filmSessionRequest.OnResponseReceived = (request, response) =>
            {
                if (response.Status.State == DicomState.Failure)
                {
                    cancelPrinting.Cancel();
                }
            };

            foreach (var filmbox in session.BasicFilmBoxes)
            {

                // Collects this film box's N-SET requests in image box order, so position i lines
                // up with item i of the printer's Referenced Image Box Sequence.
                var imageBoxSetRequests = new List<DicomNSetRequest>();

                var filmBoxRequest = new DicomNCreateRequest(FilmBox.SOPClassUID, filmbox.SOPInstanceUID) { Dataset = filmbox };

                filmBoxRequest.OnResponseReceived = (request, response) =>
                {
                    if (response.Status.State == DicomState.Failure)
                    {
                        cancelPrinting.Cancel();
                    }
                    if (response.HasDataset
                        && response.Dataset.TryGetSequence(
                            DicomTag.ReferencedImageBoxSequence,
                            out var referencedImageBoxSequence))
                    {
                        // Each N-SET gets the SOP Instance UID the printer assigned, in its
                        // dataset and in the command's Requested SOP Instance UID, before it is
                        // sent. The response must list no more items than the film box has image
                        // boxes.
                        for (var i = 0; i < referencedImageBoxSequence.Items.Count; i++)
                        {
                            var imageBoxSetRequest = imageBoxSetRequests[i];
                            var d = imageBoxSetRequest.Dataset;
                            var uid = referencedImageBoxSequence.Items[i]
                                .GetSingleValue<string>(DicomTag.ReferencedSOPInstanceUID);
                            d.AddOrUpdate(DicomTag.SOPInstanceUID, uid);
                            imageBoxSetRequest.Command.AddOrUpdate(DicomTag.RequestedSOPInstanceUID, uid);
                        }
                    }
                };
                await client.AddRequestAsync(filmBoxRequest);

                foreach (var imageBox in filmbox.BasicImageBoxes)
                {
                    var imageBoxSetRequest = new DicomNSetRequest(imageBox.SOPClassUID, imageBox.SOPInstanceUID)
                    {
                        Dataset = imageBox
                    };
                    imageBoxSetRequest.OnResponseReceived = (request, response) =>
                    {
                        // This check compares against the Success status itself, so any status not
                        // equal to it cancels printing.
                        if (response.Status != DicomStatus.Success)
                        {
                            cancelPrinting.Cancel();
                        }
                    };
                    imageBoxSetRequests.Add(imageBoxSetRequest);
                    await client.AddRequestAsync(imageBoxSetRequest);
                }

                // Action type 1 on a film box is the DICOM Print action.
                await client.AddRequestAsync(
                    new DicomNActionRequest(FilmBox.SOPClassUID, filmbox.SOPInstanceUID, 1)
                    {
                        OnResponseReceived = (request, response) =>
                        {
                            if (response.Status.State == DicomState.Failure)
                            {
                                cancelPrinting.Cancel();
                            }
                        }
                    });

                await client.AddRequestAsync(new DicomNDeleteRequest(FilmBox.SOPClassUID, filmbox.SOPInstanceUID));
            }

            await client.AddRequestAsync(new DicomNDeleteRequest(session.SOPClassUID, session.SOPInstanceUID));

            await client.SendAsync(cancelPrinting.Token);

            return !cancelPrinting.IsCancellationRequested;
        }

        /// <summary>
        /// This is division rounded up: 14 images at 6 per film gives 14 / 6 + 1 = 3, while 12
        /// images gives exactly 2.
        /// </summary>
        private static int CalculateRequiredFilmBoxNumber(string imageDisplayFormat, int imageCount)
        {
            var imagesPerFilmBoxNumber = CalculateImagesPerFilmBoxNumber(imageDisplayFormat);
            if (imagesPerFilmBoxNumber == 0)
            {
                return 0;
            }

            if (imageCount % imagesPerFilmBoxNumber == 0)
            {
                return imageCount / imagesPerFilmBoxNumber;
            }

            return imageCount / imagesPerFilmBoxNumber + 1;
        }

        /// <summary>
        /// Counts cells from the format split on backslash: STANDARD\r,c gives r × c, so
        /// STANDARD\2,3 is 6; ROW or COL with a list gives the sum, so ROW\2,3,1 is 6. STANDARD\2
        /// gives 0, and a non-numeric count makes int.Parse throw.
        /// </summary>
        private static int CalculateImagesPerFilmBoxNumber(string imageDisplayFormat)
        {
            int rows = 0;
            int columns = 0;
            if (string.IsNullOrEmpty(imageDisplayFormat))
            {
                return 0;
            }
            var imageFormat = imageDisplayFormat.Split(new[] { '\\' });
            if (imageFormat[0] == "STANDARD" && imageFormat.Length == 2)
            {
                var format = imageFormat[1].Split(new[] { ',' });
                if (format.Length == 2)
                {
                    rows = int.Parse(format[0]);
                    columns = int.Parse(format[1]);
                }
            }
            else if ((imageFormat[0] == "ROW" || imageFormat[0] == "COL") && imageFormat.Length == 2)
            {
                rows = 1;
                foreach (var count in imageFormat[1].Split(new[] { ',' }))
                {
                    columns += int.Parse(count);
                }
            }
            return rows * columns;
        }
    }
}
