/*
 * Sends one hotel request to many supplier adapters and combines their answers into a single XML
 * string. ThreadSearch has two modes, chosen by the echo token. In search mode it queues one
 * Search worker per mapped supplier code, and each worker writes hotel stays into the shared
 * response. In price mode it reads back the hotel list that a search saved under the same trace
 * id, then queues one Price worker per matching supplier hotel code; each worker merges rooms into
 * a shared room result under the roomTypeAll lock. Each worker sets its own AutoResetEvent, and
 * ThreadSearch waits on all of them before it sorts, deduplicates, marks up and serializes the
 * merged data. CheckRates, Book and Cancel each call one supplier, chosen by numeric source id, on
 * the caller's thread, and CheckRates and Book then add the markup percentage.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;

using HotelBookingEngine;

namespace HotelCoordinator
{
    /// <summary>
    /// Keeps per-call state in fields. ThreadSearch fills them, the pool workers read and extend
    /// them, and nothing clears them afterwards. Each ThreadSearch call therefore needs its own
    /// instance: a second call on the same object would append to the same output builder and the
    /// same accumulated room list.
    /// </summary>
    public class Coordinator
    {
        /// <summary>
        /// One wait handle per queued worker. Each worker's index into this array travels in its
        /// parameter array, so it sets exactly its own handle. The array is rebuilt per mode: it is
        /// sized to the supplier mapping list in search mode and to the matched hotel list in price
        /// mode.
        /// </summary>
        private AutoResetEvent[] _autoevent;
        /// <summary>
        /// Output of ThreadSearch. Either the serialized merged result or an error document ends up
        /// here and is returned as a string.
        /// </summary>
        private StringBuilder _sbCombineResult = new StringBuilder();
        /// <summary>
        /// Search result shared by every Search worker. Suppliers receive it by ref and add hotel
        /// stays to it, and ThreadSearch post-processes it after the wait.
        /// </summary>
        private HotelSearchRS response = new HotelSearchRS();

        /// <summary>
        /// Assigned at the start of ThreadSearch, before any worker is queued. Workers read the
        /// request, its HttpContext and its trace id from this field.
        /// </summary>
        private HotelSearchRQ SearchRequest;
        /// <summary>
        /// Price result merged from every supplier. Each header field comes from the first supplier
        /// that supplies it, and RoomTypes is refreshed from roomTypeAll after each merge.
        /// </summary>
        HotelRoomRS roomRS_AllSupplier = new HotelRoomRS();
        /// <summary>
        /// Collects rooms from all Price workers. It is also the lock object that makes merges run
        /// one at a time and that guards the final cross-supplier room reduction in ThreadSearch.
        /// </summary>
        List<RoomsType> roomTypeAll = new List<RoomsType>();
        /// <summary>
        /// Markup percentage added to prices; 0 means no markup. ThreadSearch and CheckRates set it
        /// from their request, while Book only reads it. Book therefore adds markup only when one
        /// of those methods ran earlier on this instance.
        /// </summary>
        decimal Markup = 0;
        /// <summary>
        /// Entry point for both search and price calls. It returns the combined XML as a string,
        /// and exceptions raised inside the try become an error document appended to the output.
        /// </summary>
        public string ThreadSearch(HotelSearchRQ pRequest)
        {
            try
            {
                // Stored first because the workers read this field and the catch below logs with
                // its trace id.
                SearchRequest = pRequest;
                #region Add Markup for Api
                // Only the first markup entry counts. Its percentage is taken when it is non-zero
                // and the agent id is not 1083; otherwise Markup stays 0 and the merges below add
                // nothing.
                if (SearchRequest.Markup != null && SearchRequest.Markup.Count > 0 && SearchRequest.Markup[0].MarkupPercentage != 0 && SearchRequest.Agent.AgentId != 1083)
                    Markup = SearchRequest.Markup[0].MarkupPercentage;
                #endregion
                // The echo token picks the mode case-insensitively, so "search" and "SEARCH" both
                // match. A token that matches neither mode leaves _autoevent null, skips both
                // merge blocks and returns an empty string.
                if (pRequest.EchoToken.ToUpper() == "SEARCH")
                {
                    // The response echoes the request's token and trace id and is stamped with the
                    // local server time.
                    response.EchoToken = pRequest.EchoToken;
                    response.TransactionIdentifier = pRequest.TraceId;
                    response.TimeStamp = DateTime.Now;
                    // Filter strings start empty. Suppliers can fill them through the shared
                    // response, and BasicAmenities is later cut down to the facilities of the
                    // hotels that are kept.
                    response.Filter = new Filter();
                    response.Filter.HotelRating = string.Empty;
                    response.Filter.BasicAmenities = string.Empty;
                    response.Filter.BedType = string.Empty;
                    response.Filter.Meals = string.Empty;
                    // Starts as an empty list so suppliers can add to it, and so the Count check
                    // after the wait works even when no supplier returns anything.
                    response.HotelStays = new List<HotelStay>();
                    #region Thread pooling
                    // One handle per supplier mapping. Each handle is created unset before its
                    // worker is queued, so the worker finds its slot already filled.
                    _autoevent = new AutoResetEvent[pRequest.AgentSupplierMapping.Count];
                    for (int i = 0; i < pRequest.AgentSupplierMapping.Count; i++)
                    {
                        // Worker parameters by position: 0 is the supplier code, 1 the request, 2
                        // the index of this worker's handle. Search reads them in this order.
                        object[] parameter = new object[] { pRequest.AgentSupplierMapping[i].SupplierCode, pRequest, i };
                        _autoevent[i] = new AutoResetEvent(false);
                        // Each worker starts on a pool thread and runs in parallel with the
                        // others. This loop only queues them; the wait further down is where
                        // ThreadSearch blocks.
                        ThreadPool.QueueUserWorkItem(new WaitCallback(Search), parameter);
                    }
                    #endregion
                }
                else if (pRequest.EchoToken.ToUpper() == "PRICE")
                {
                    // Housekeeping runs as a fire-and-forget task that is not awaited, so the
                    // price work below starts at once.
                    Task.Run(() =>
                    {
                        // Lists the saved supplier-list files in the web application's temp
                        // folder, resolved through the hosting environment.
                        var files = Directory.GetFiles(System.Web.Hosting.HostingEnvironment.MapPath("~/StaticData/Temp/HotelXml/AllSupplier"));

                        foreach (var file in files)
                        {
                            FileInfo finfo = new FileInfo(file);

                            // Deletes files last accessed on an earlier calendar day than today. A
                            // list saved by a search earlier today therefore stays available for
                            // its price calls.
                            if (finfo.LastAccessTime.Date < DateTime.Now.Date)
                                finfo.Delete();
                        }
                    });

                    // Reads the supplier hotel list that the search branch saves in the background
                    // under the same name, so a price call expects an earlier search with this
                    // trace id.
                    string allSupplierXml = Core.Audit.FetchHotelXml("AllSupplier/RS_" + pRequest.TraceId,"");
                    SerializeDeserialize<ArrayOfAllSupplier> ser = new SerializeDeserialize<ArrayOfAllSupplier>();
                    #region Check for Price or Supplier/Markup Mapping Request
                    // allSuppliers.AllSupplier holds one entry per hotel code, name and source id
                    // recorded by earlier searches for this trace id, with duplicates kept as
                    // saved.
                    var allSuppliers = ser.DeserializeData(allSupplierXml);
                    // Hotel id from the request in pipe-separated form; the code below decides
                    // which segment is matched.
                    string hotelIdRaw = pRequest.Request.HotelRef.HotelId;
                    string targetHotelName = string.Empty;

                    // Try to find hotelId in AllSupplier
                    string[] parts = hotelIdRaw?.Split('|');
                    string hotelIdPrefix = null;
                    int indexToMatch = 0;

                    // A leading "0" segment moves the match to the second segment. Example:
                    // "0|ABC|9" gives prefix "ABC" at index 1, while "512|ABC" gives prefix "512"
                    // at index 0.
                    if (parts != null && parts.Length > 1 && parts[0] == "0")
                    {
                        hotelIdPrefix = parts[1];
                        indexToMatch = 1;
                    }
                    else
                    {
                        // A null hotel id leaves both parts and the prefix null, which switches
                        // the match below to whole-code equality.
                        hotelIdPrefix = parts?[0];
                        indexToMatch = 0;
                    }

                    // Finds the name of the first recorded hotel whose code has the prefix at the
                    // same segment index. With no prefix, the whole code must equal the raw id.
                    // Example: prefix "ABC" at index 1 matches code "0|ABC|77" but not "ABC|0". No
                    // match yields a null name.
                    targetHotelName = allSuppliers.AllSupplier
                        .Where(o =>
                            string.IsNullOrEmpty(hotelIdPrefix)
                                ? o.HotelCode == hotelIdRaw
                                : (o.HotelCode.Split('|').Length > indexToMatch && o.HotelCode.Split('|')[indexToMatch] == hotelIdPrefix)
                        )
                        .Select(o => o.HotelName)
                        .FirstOrDefault();
                    // Keeps every recorded entry with that hotel name and drops repeats of the
                    // same name, code and source, so each supplier code is priced once. Suppliers
                    // are linked to one another only through an equal hotel name, which is how a
                    // hotel gets priced across several suppliers.
                    var result = allSuppliers.AllSupplier
                        .Where(x => x.HotelName == targetHotelName)
                        .GroupBy(x => new { x.HotelName, x.HotelCode, x.SourceId })
                        .Select(g => g.First())
                        .ToList();
                    // Adds a RateHawk entry when three things hold: the agent is mapped to "RHK",
                    // the city has a RateHawk hotel code, and no recorded entry came from source
                    // 63, the id that Price pairs with "RHK".
                    if (pRequest.AgentSupplierMapping.Any(x => x.SupplierCode == "RHK") && !string.IsNullOrWhiteSpace(pRequest?.Request?.HotelCity?.RateHawkHC) && !result.Any(x => x.SourceId == 63))
                    {
                        // The name is taken from the first matched entry. With no matched entries
                        // there is no name, and the RateHawk entry is not added.
                        string RHKName = result.FirstOrDefault()?.HotelName;
                        if (RHKName != null)
                        {
                            // Trim(',') removes leading and trailing commas from the city's
                            // RateHawk code. Example: ",12345," becomes "12345".
                            result.Add(new AllSupplier()
                            {
                                HotelCode = pRequest.Request.HotelCity.RateHawkHC.Trim(','),
                                HotelName = RHKName,
                                SourceId = 63
                            });
                        }
                    }
                    // Handles are rebuilt for the price list. An empty list gives a zero-length
                    // array, and the wait below is then skipped.
                    _autoevent = new AutoResetEvent[result.Count];
                    for (int i = 0; i < result.Count; i++)
                    {
                        // Price parameters by position: 0 source id, 1 request, 2 handle index, 3
                        // supplier hotel code. The source id is numeric, so Price matches it
                        // through its text form, such as "8".
                        object[] parameter = new object[] { result[i].SourceId, pRequest, i, result[i].HotelCode };
                        _autoevent[i] = new AutoResetEvent(false);
                        ThreadPool.QueueUserWorkItem(new WaitCallback(Price), parameter);
                    }
                    #endregion
                }

                // WaitAll blocks until every queued worker has signalled or the timeout passes.
                // Calls without AllSupplier wait 25 seconds and AllSupplier calls wait 30. On
                // timeout WaitAll returns false and processing goes on with whatever the workers
                // had merged by then: a worker that finishes later waits for the lock that the
                // merge below holds. WaitAll accepts at most 64 handles, so the mapping list or
                // the price list must stay within that count. The handles are disposed only once
                // every worker has set its own, as a late worker still sets it.
                if (!pRequest.Request.AllSupplier && _autoevent != null && _autoevent.Length > 0)
                {
                    if (WaitHandle.WaitAll(_autoevent, TimeSpan.FromSeconds(25)))
                        Array.ForEach(_autoevent, e => e.Dispose());
                }
                else
                {
                    if (_autoevent != null && _autoevent.Length > 0 && WaitHandle.WaitAll(_autoevent, new TimeSpan(0, 0, 30)))
                        Array.ForEach(_autoevent, e => e.Dispose());
                }
                // Across suppliers, rooms are reduced to the cheapest per room type and
                // cancellation policy. Sorting by price first makes First() the cheapest in each
                // group. Example: two Double rooms with the same policy at 95 and 88 leave the one
                // at 88, and the result is sorted by price again.
                if (pRequest.EchoToken.ToUpper() == "PRICE")
                lock (roomTypeAll)
                {
                    // pick minimum price for particular room
                    roomRS_AllSupplier.RoomTypes = roomRS_AllSupplier.RoomTypes
                                .OrderBy(p => p.TotalPrice)
                                .GroupBy(o => new { o.RoomType, o.CnxPolicy })
                                .Select(s => s.First()).OrderBy(x => x.TotalPrice).ToArray();



                    // The image lookup needs a numeric static-data id in the first segment of the
                    // hotel id.
                    string hotelId = pRequest?.Request?.HotelRef?.HotelId;
                    if (!string.IsNullOrEmpty(hotelId))
                    {
                        string[] parts = hotelId.Split('|');

                        // At least two segments are required. Example: "1234|ABC" looks up 1234
                        // and "0|ABC" looks up 0. "ABC|1" fails TryParse and skips the lookup, and
                        // a single segment skips it as well.
                        if (parts.Length > 1 && !string.IsNullOrEmpty(parts[0]))
                        {
                            int gtHotelId;
                            if (int.TryParse(parts[0], out gtHotelId))
                            {
                                // Only the first row is used, and its columns are read by
                                // position: 0 holds comma-separated image URLs, 1 the check-in
                                // time and 2 the check-out time.
                                var imageData = GetHotelImagesFromDB(gtHotelId);

                                if (imageData != null && imageData.Rows.Count > 0)
                                {
                                    // Images
                                    var row = imageData.Rows[0];
                                    // Static-data check-in and check-out times replace the
                                    // supplier values. A DBNull column still replaces them,
                                    // leaving an empty string.
                                    roomRS_AllSupplier.CheckInTime = row[1] != DBNull.Value ? row[1].ToString() : string.Empty;
                                    roomRS_AllSupplier.CheckOutTime = row[2] != DBNull.Value ? row[2].ToString() : string.Empty;
                                    // A null description becomes an empty string, so the merged
                                    // result never carries a null description.
                                    roomRS_AllSupplier.HotelDescription = roomRS_AllSupplier.HotelDescription == null ? "" : roomRS_AllSupplier.HotelDescription;
                                    string allImages = row[0] != DBNull.Value ? row[0].ToString() : string.Empty;
                                    if (!string.IsNullOrWhiteSpace(allImages))
                                    {
                                        // A non-blank image string replaces any images a supplier
                                        // provided.
                                        // RemoveEmptyEntries drops blanks from doubled or trailing
                                        // commas. Example: "a.jpg,,b.jpg," gives two images.
                                        Image[] images = allImages
                                            .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                                            .Select(img => new Image { Url = img })
                                            .ToArray();
                                        roomRS_AllSupplier.Images = images;
                                    }
                                }
                            }
                        }
                    }



                    // The serialized room result is parsed into an XmlDocument before it is
                    // appended. Text that is not well-formed XML throws here, and the catch
                    // appends an error document instead.
                    XmlDocument serializedobj = new XmlDocument();
                    serializedobj.LoadXml(Core.Common.Serialize<HotelRoomRS>(roomRS_AllSupplier));
                    _sbCombineResult.Append(serializedobj.OuterXml);
                }
                // The suppliers add hotels under a lock on the response, so one that is still
                // running waits until the merge below is done.
                if (pRequest.EchoToken.ToUpper() == "SEARCH")
                lock (response)
                {

                    // If no stays arrived before the wait ended, whether because suppliers
                    // returned nothing or finished too late, the not-found error below is produced
                    // instead.
                    if (response.HotelStays.Count > 0)
                    {
                        // keep total amount as original amount
                        response.HotelStays = response.HotelStays.Select(c =>
                        {
                            // OriginalAmount is copied before markup, so it keeps the supplier
                            // total; the markup step below changes only TotalAmount.
                            c.OriginalAmount = c.TotalAmount;
                            // Null or empty star ratings become "0", so every stay carries a
                            // rating value.
                            c.BasicPropertyInfo.StarRating = string.IsNullOrEmpty(c.BasicPropertyInfo.StarRating) ? "0" : c.BasicPropertyInfo.StarRating;
                            return c;
                        }).ToList();

                        #region Add Markup for Api
                        // Markup example: a TotalAmount of 99.99 at 12.5 percent gives 99.99 +
                        // 12.49875 = 112.48875, which is rounded to 112.49. MarkupRule records the
                        // percentage as text.
                        if (Markup != 0)
                            response.HotelStays = response.HotelStays.Select(c =>
                            {
                                c.TotalAmount = Math.Round(c.TotalAmount + (c.TotalAmount * Markup / 100), 2);
                                c.MarkupRule = Convert.ToString(Markup);
                                return c;
                            }).ToList();
                        #endregion

                        // Records the code, name and source of every stay before the grouping
                        // below. The saved list therefore keeps hotels that the grouping later
                        // drops, and a price call can reach all suppliers of a hotel by its name.
                        List<AllSupplier> newSuppliers = response.HotelStays.Select(hotelstay => new AllSupplier()
                        {
                            HotelCode = hotelstay.BasicPropertyInfo.HotelCode,
                            HotelName = hotelstay.BasicPropertyInfo.HotelName,
                            SourceId = hotelstay.SourceId
                        }).ToList();


                        // The save runs in the background and is not awaited, so this call returns
                        // without waiting for the write.
                        Task.Run(() =>
                        {
                            string name = "AllSupplier/RS_" + pRequest.TraceId;
                            // AllSupplier name with traceId
                            string allSupplierXml = Core.Audit.FetchHotelXml("AllSupplier/RS_" + pRequest.TraceId,"");
                            // read static file by traceId
                            List<AllSupplier> existingSuppliers = new List<AllSupplier>();
                            // If nothing is saved yet, the list starts empty. Otherwise new
                            // entries are appended to the saved ones without removing repeats; the
                            // price branch drops those with its GroupBy.
                            if (!string.IsNullOrEmpty(allSupplierXml))
                            {
                                existingSuppliers = Core.Common.Deserialize<List<AllSupplier>>(allSupplierXml);
                            }

                            existingSuppliers.AddRange(newSuppliers);

                            // Writes the combined list back under the same name the price branch
                            // reads.
                            Core.Audit.SaveXml(name, Core.Common.Serialize(existingSuppliers),"");
                        });
                        // Without AllSupplier, stays are grouped by hotel name, trimmed and
                        // lower-cased, and the cheapest stay of each group is kept because the
                        // list is sorted by price before grouping. Example: "Grand Hotel " at 150
                        // and "grand hotel" at 120 leave only the stay at 120. Stays without
                        // property info are dropped first.
                        List<HotelStay> HotelStayList = new List<HotelStay>();
                        // With AllSupplier, every stay is kept, so a hotel offered by several
                        // suppliers appears once per supplier. In both branches, hotels with
                        // pictures come first and each part is ordered by price.
                        if (pRequest.Request.AllSupplier)
                            // Add HotelStay Multi Source Result for Price to Show
                            HotelStayList = response.HotelStays.OrderBy(m => string.IsNullOrEmpty(m.BasicPropertyInfo.HotelPictures) ? 1 : 0).ThenBy(p => p.TotalAmount).ToList();
                        else
                            // Group By HotelName In Single Result Source
                            HotelStayList = response.HotelStays?.Where(h => h?.BasicPropertyInfo != null)
                                                                .OrderBy(p => p.TotalAmount)
                                                                .GroupBy(o => (o.BasicPropertyInfo.HotelName ?? string.Empty).Trim().ToLowerInvariant())
                                                                .Select(s => s.First()).OrderBy(m => string.IsNullOrEmpty(m.BasicPropertyInfo?.HotelPictures) ? 1 : 0).ThenBy(p => p.TotalAmount).ToList() ?? new List<HotelStay>();

                        // An empty grouped list keeps the original stays rather than replacing
                        // them with nothing.
                        if (HotelStayList != null && HotelStayList.Count > 0)
                            response.HotelStays = HotelStayList;

                        #region Filter for BasicAmenities
                        // Builds the set of facility names across the kept stays, split on commas
                        // and trimmed. A stay without facilities adds an empty name.
                        HashSet<string> hotelFacilities = new HashSet<string>(
                            response.HotelStays
                            .SelectMany(h => (h.BasicPropertyInfo.HotelFacility ?? "")
                                .Split(',')
                                .Select(f => f.Trim()))
                        );

                        // The filter's amenity names are trimmed the same way, so both sets
                        // compare equal text. The default HashSet comparer makes the match
                        // case-sensitive.
                        HashSet<string> filterAmenities = new HashSet<string>(
                            (response.Filter.BasicAmenities ?? "")
                                .Split(',')
                                .Select(f => f.Trim())
                        );

                        // Keeps only the filter amenities that some kept hotel offers. Example: a
                        // filter of "Pool, Spa,Gym" and facilities of "Pool,WiFi" give "Pool".
                        response.Filter.BasicAmenities = string.Join(",", filterAmenities.Intersect(hotelFacilities));
                        #endregion

                        // The response is labelled with the requested currency; amounts are not
                        // converted here.
                        response.Currency = pRequest.GeneralInfo.RequestedCurrency;
                        _sbCombineResult.Append(Core.Common.Serialize<HotelSearchRS>(response));
                    }
                    else
                    {
                        // The builder is replaced rather than appended to, so the output holds
                        // only the not-found error.
                        _sbCombineResult = new StringBuilder();
                        _sbCombineResult.Append(Core.Audit.SerializeError("No Record Found!", pRequest.TraceId));
                    }
                }
                // IsBackground is set before Start, so the cleanup never holds the process open.
                Thread cleanup = new Thread(DeleteFile.DeleteFiles);
                cleanup.IsBackground = true;
                cleanup.Start();
            }
            catch (Exception ex)
            {
                // The error document is appended after anything already in the builder.
                _sbCombineResult.Append(Core.Audit.SerializeError(ex.ToString(), pRequest.TraceId));
                // Logs with the request's trace id. Once the first statement of the try has run,
                // SearchRequest is the same object as pRequest.
                Core.Audit.Add(SearchRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "");
            }
            return _sbCombineResult.ToString();
        }
        /// <summary>
        /// Pool worker for one supplier in search mode. It calls the supplier that matches the
        /// code, which adds stays to the shared response, and then sets this worker's handle.
        /// </summary>
        private void Search(object pSearchData)
        {
            // Positions are the ones ThreadSearch packed: supplier code, request, handle index.
            object[] inputObj = (object[])pSearchData;
            try
            {
                // Pool threads do not carry the caller's HttpContext, so the request's context is
                // attached here before any supplier code runs.
                System.Web.HttpContext.Current = SearchRequest.context;

                // Codes are compared upper-cased, so "mik" and "MIK" reach the same case.
                switch (inputObj[0].ToString().ToUpper())
                {

                    #region Miki Hotel
                    // Each supplier case catches and logs its own exceptions under a supplier tag.
                    // A failing supplier therefore still reaches the Set after the switch.
                    case "MIK":
                        try
                        {
                            HotelSources.Miki Miki = new HotelSources.Miki();
                                // Skips stays that start within three days: Start minus 3 days
                                // must be later than today. Example: if today is the 10th, a stay
                                // starting on the 13th gives the 10th and is skipped, while one
                                // starting on the 14th is searched. The city must also have a Miki
                                // code.
                                if (SearchRequest.Request.StayDateRange.Start.AddDays(-3) > DateTime.Now.Date && !string.IsNullOrEmpty(SearchRequest.Request.HotelCity.MikiCode))
                                    Miki.Search((HotelSearchRQ)inputObj[1], ref response);
                        }
                        catch (Exception ex)
                        {
                            Core.Audit.Add(SearchRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "Miki");
                        }
                        break;
                    #endregion

                    #region WHL Hotel
                    case "WHL":
                        try
                        {
                            HotelSources.WHL WHL = new HotelSources.WHL();
                                // WHL has no date rule; only its city code is needed.
                                if (!string.IsNullOrEmpty(SearchRequest.Request.HotelCity.WhlCode))
                                    WHL.Search((HotelSearchRQ)inputObj[1], ref response);
                        }
                        catch (Exception ex)
                        {
                            Core.Audit.Add(SearchRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "WHL");
                        }
                        break;
                    #endregion

                    #region Abreu Hotel
                    case "ABR":
                        try
                        {
                            HotelSources.Abreu ABR = new HotelSources.Abreu();
                                // Abreu likewise needs only its city code.
                                if (!string.IsNullOrEmpty(SearchRequest.Request.HotelCity.AbreuCode))
                                    ABR.Search((HotelSearchRQ)inputObj[1], ref response);
                        }
                        catch (Exception ex)
                        {
                            Core.Audit.Add(SearchRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "Abreu");
                        }
                        break;
                    #endregion

                    #region HotelBeds Hotel
                    case "HBS":
                        try
                        {
                            HotelSources.Hotelbeds Hotelbeds = new HotelSources.Hotelbeds();
                                // Uses the same three-day lead rule as Miki, together with the
                                // HotelBeds city code.
                                if (SearchRequest.Request.StayDateRange.Start.AddDays(-3) > DateTime.Now.Date && !string.IsNullOrEmpty(SearchRequest.Request.HotelCity.HotelBedsCode))
                                    Hotelbeds.Search((HotelSearchRQ)inputObj[1], ref response);
                        }
                        catch (Exception ex)
                        {
                            Core.Audit.Add(SearchRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "HotelBeds");
                        }
                        break;
                    #endregion

                    #region Travellenda Hotel
                    case "LAN":
                        try
                        {
                            HotelSources.Travellenda Travellenda = new HotelSources.Travellenda();
                                // Uses the same three-day lead rule, together with the Travellanda
                                // city code.
                                if (SearchRequest.Request.StayDateRange.Start.AddDays(-3) > DateTime.Now.Date && !string.IsNullOrEmpty(SearchRequest.Request.HotelCity.TravellandaCode))
                                    Travellenda.Search((HotelSearchRQ)inputObj[1], ref response);
                        }
                        catch (Exception ex)
                        {
                            Core.Audit.Add(SearchRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "Travellanda");
                        }
                        break;
                    #endregion

                    #region DOTW Hotel
                    case "DOW":
                        try
                        {
                            HotelSources.DOTW DOTW = new HotelSources.DOTW();
                                // DOTW has no date rule; only its city code is needed.
                                if (!string.IsNullOrEmpty(SearchRequest.Request.HotelCity.DOTWCode))
                                    DOTW.Search((HotelSearchRQ)inputObj[1], ref response);
                        }
                        catch (Exception ex)
                        {
                            Core.Audit.Add(SearchRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "DOTW");
                        }
                        break;
                    #endregion

                    #region TotalStay Hotel
                    // TotalStay, Serhs, ASA and W2M below each need only their own city code.
                    case "TOT":
                        try
                        {
                            HotelSources.TotalStay HotelTotalStay = new HotelSources.TotalStay();
                                if (!string.IsNullOrEmpty(SearchRequest.Request.HotelCity.TotalStayCode))
                                    HotelTotalStay.Search((HotelSearchRQ)inputObj[1], ref response);
                        }
                        catch (Exception ex)
                        {
                            Core.Audit.Add(SearchRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "TotalStay");
                        }
                        break;
                    #endregion

                    #region SerhsTourism Hotel
                    case "SER":
                        try
                        {
                            HotelSources.SerhsTourism HotelSerhsTourism = new HotelSources.SerhsTourism();
                                if (!string.IsNullOrEmpty(SearchRequest.Request.HotelCity.SerhsTourismCode))
                                    HotelSerhsTourism.Search((HotelSearchRQ)inputObj[1], ref response);
                        }
                        catch (Exception ex)
                        {
                            Core.Audit.Add(SearchRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "Serhs");
                        }
                        break;
                    #endregion

                    #region ASA Hotel
                    case "ASA":
                        try
                        {
                            HotelSources.ASA ASA = new HotelSources.ASA();
                                if (!string.IsNullOrEmpty(SearchRequest.Request.HotelCity.ASACode))
                                    ASA.Search((HotelSearchRQ)inputObj[1], ref response);
                        }
                        catch (Exception ex)
                        {
                            Core.Audit.Add(SearchRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "ASA");
                        }
                        break;
                    #endregion

                    #region W2M Hotel
                    case "W2M":
                        try
                        {
                            HotelSources.W2M W2M = new HotelSources.W2M();
                                if (!string.IsNullOrEmpty(SearchRequest.Request.HotelCity.W2MCode))
                                    W2M.Search((HotelSearchRQ)inputObj[1], ref response);
                        }
                        catch (Exception ex)
                        {
                            Core.Audit.Add(SearchRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "W2M");
                        }
                        break;
                    #endregion

                    #region RateHawk Hotel
                    case "RHK":
                        try
                        {
                            HotelSources.RateHawk RHK = new HotelSources.RateHawk();

                                // From here on, suppliers receive SearchRequest directly. It is
                                // the same object that ThreadSearch packed at position 1, so no
                                // cast is used.
                                if (!string.IsNullOrEmpty(SearchRequest.Request.HotelCity.RateHawkCode))
                                    RHK.Search(SearchRequest, ref response);
                        }
                        catch (Exception ex)
                        {
                            Core.Audit.Add(SearchRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "RateHawk");
                        }
                        break;
                    #endregion

                    #region Olympia Hotel
                    case "OLM":
                        try
                        {
                            HotelSources.Olympia OLM = new HotelSources.Olympia();
                                // Olympia, Paximum, HotelsPro, WebbedsSunHotels and Travco need
                                // only their city code.
                                if (!string.IsNullOrEmpty(SearchRequest.Request.HotelCity.OlympiaCode))
                                    OLM.Search(SearchRequest, ref response);
                        }
                        catch (Exception ex)
                        {
                            Core.Audit.Add(SearchRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "Olympia");
                        }
                        break;
                    #endregion

                    #region Paximum Hotel
                    case "PXM":
                        try
                        {
                            HotelSources.Paximum PXM = new HotelSources.Paximum();
                                if (!string.IsNullOrEmpty(SearchRequest.Request.HotelCity.PaximumCode))
                                    PXM.Search(SearchRequest, ref response);
                        }
                        catch (Exception ex)
                        {
                            Core.Audit.Add(SearchRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "Paximum");
                        }
                        break;
                    #endregion

                    #region Darina Hotel
                    case "DRN":
                        try
                        {
                            HotelSources.Darina DRN = new HotelSources.Darina();
                                // Darina is searched only when the city's country name is exactly
                                // "United Arab Emirates", compared case-sensitively.
                                if (!string.IsNullOrEmpty(SearchRequest.Request.HotelCity.DarinaCode) && SearchRequest.Request.HotelCity.CountryName == "United Arab Emirates")
                                    DRN.Search(SearchRequest, ref response);
                        }
                        catch (Exception ex)
                        {
                            Core.Audit.Add(SearchRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "Darina");
                        }
                        break;
                    #endregion

                    #region GoGlobalTravel Hotel
                    case "GGT":
                        try
                        {
                            HotelSources.GoGlobalTravel GoGlobalTravel = new HotelSources.GoGlobalTravel();
                                // Skipped when the request names a specific hotel (HotelRef set),
                                // so this supplier serves only city-wide searches.
                                if (!string.IsNullOrEmpty(SearchRequest.Request.HotelCity.GoglobalTravelCode) && SearchRequest.Request.HotelRef == null)
                                    GoGlobalTravel.Search(SearchRequest, ref response);
                        }
                        catch (Exception ex)
                        {
                            Core.Audit.Add(SearchRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "GoglobalTravel");
                        }
                        break;
                    #endregion
                    #region Infinite Hotel
                    case "INF":
                        try
                        {
                            HotelSources.Infinite Infinite = new HotelSources.Infinite();
                                // Combines the three-day lead rule with the city-wide-only rule.
                                if (SearchRequest.Request.StayDateRange.Start.AddDays(-3) > DateTime.Now.Date && !string.IsNullOrEmpty(SearchRequest.Request.HotelCity.GoglobalTravelCode) && SearchRequest.Request.HotelRef == null)
                                    Infinite.Search(SearchRequest, ref response);
                        }
                        catch (Exception ex)
                        {
                            Core.Audit.Add(SearchRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "Infinite");
                        }
                        break;
                    #endregion
                    #region HotelsPro Hotel
                    case "PRO":
                        try
                        {
                            HotelSources.HotelsPro HotelsPro = new HotelSources.HotelsPro();
                                if (!string.IsNullOrEmpty(SearchRequest.Request.HotelCity.HotelsProCode))
                                    HotelsPro.Search(SearchRequest, ref response);
                        }
                        catch (Exception ex)
                        {
                            Core.Audit.Add(SearchRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "HotelsPro");
                        }
                        break;
                    #endregion
                    #region WebbedsSunHotels Hotel
                    case "WBS":
                        try
                        {
                            HotelSources.WebbedsSunHotels WebbedsSunHotels = new HotelSources.WebbedsSunHotels();
                                if (!string.IsNullOrEmpty(SearchRequest.Request.HotelCity.WebBedsCode))
                                    WebbedsSunHotels.Search(SearchRequest, ref response);
                        }
                        catch (Exception ex)
                        {
                            Core.Audit.Add(SearchRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "WebbedsSunHotels");
                        }
                        break;
                    #endregion
                    #region Travco Hotel
                    case "TRV":
                        try
                        {
                            HotelSources.Travco Travco = new HotelSources.Travco();
                                if (!string.IsNullOrEmpty(SearchRequest.Request.HotelCity.TravcoCode))
                                    Travco.Search(SearchRequest, ref response);
                        }
                        catch (Exception ex)
                        {
                            Core.Audit.Add(SearchRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "Travco");
                        }
                        break;
                    #endregion
                    #region Restel Hotel
                    case "RST":
                        try
                        {
                            HotelSources.Restel RST = new HotelSources.Restel();

                                // Restel also combines the three-day lead rule with the
                                // city-wide-only rule.
                                if (SearchRequest.Request.StayDateRange.Start.AddDays(-3) > DateTime.Now.Date && !string.IsNullOrEmpty(SearchRequest.Request.HotelCity.RestelCode) && SearchRequest.Request.HotelRef == null)
                                    RST.Search(SearchRequest, ref response);
                        }
                        catch (Exception ex)
                        {
                            Core.Audit.Add(SearchRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "Restel");
                        }
                        break;
                    #endregion
                    #region Yalago Hotel
                    case "YAL":
                        try
                        {
                            HotelSources.Yalago Yalago = new HotelSources.Yalago();
                                // Yalago, Veturis and SmyRooms below serve only city-wide searches
                                // that have their city code.
                                if (!string.IsNullOrEmpty(SearchRequest.Request.HotelCity.YalagoCode) && SearchRequest.Request.HotelRef == null)
                                    Yalago.Search(SearchRequest, ref response);
                        }
                        catch (Exception ex)
                        {
                            Core.Audit.Add(SearchRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "Yalago");
                        }
                        break;
                    #endregion
                    #region Veturis Hotel
                    case "VET":
                        try
                        {
                            HotelSources.Veturis Veturis = new HotelSources.Veturis();

                                if (!string.IsNullOrEmpty(SearchRequest.Request.HotelCity.VeturisCode) && SearchRequest.Request.HotelRef == null)
                                    Veturis.Search(SearchRequest, ref response);
                        }
                        catch (Exception ex)
                        {
                            Core.Audit.Add(SearchRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "Veturis");
                        }
                        break;
                    #endregion
                    #region SmyRooms Hotel
                    case "SMY":
                        try
                        {
                            HotelSources.SmyRooms SmyRooms = new HotelSources.SmyRooms();

                                if (!string.IsNullOrEmpty(SearchRequest.Request.HotelCity.SmyRoomsCode) && SearchRequest.Request.HotelRef == null)
                                    SmyRooms.Search(SearchRequest, ref response);
                        }
                        catch (Exception ex)
                        {
                            Core.Audit.Add(SearchRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "SmyRooms");
                        }
                        break;
                    #endregion
                    default:
                        // An unknown code is logged together with the serialized request; the
                        // handle is still set after the switch.
                        Core.Audit.Add(SearchRequest.TraceId, Core.EventType.Exception.ToString(), "No Supplier Found " + inputObj[0].ToString().ToUpper(), Core.Common.Serialize<HotelSearchRQ>((HotelSearchRQ)inputObj[1]), "");
                        break;
                }
                // Set after the switch so that ThreadSearch counts this supplier as finished. The
                // index comes from the queued parameters.
                _autoevent[(int)inputObj[2]].Set();
            }
            catch (Exception ex)
            {
                // Logs errors raised outside the supplier cases, without a supplier tag.
                Core.Audit.Add(SearchRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "");
            }
        }
        /// <summary>
        /// Pool worker for one supplier hotel code in price mode. It fetches rooms from that
        /// supplier, marks them up and merges them into roomRS_AllSupplier under the roomTypeAll
        /// lock. Its handle is set in finally, so every path signals ThreadSearch.
        /// </summary>
        private void Price(object pSearchData)
        {
            // Stays empty when the supplier fails, the code is unknown or the hotel code is empty;
            // an empty result skips the merge.
            string result = string.Empty;
            object[] Pricevalues = (object[])pSearchData;
            try
            {
                System.Web.HttpContext.Current = SearchRequest.context;
                // Matches either the three-letter code or the numeric source id as text.
                // ThreadSearch passes source ids, so price mode reaches the numeric labels. Unlike
                // Search, this text is not upper-cased.
                switch (Pricevalues[0].ToString())
                {

                    #region Miki Hotel
                    // In this and several cases below, the supplier object is created outside the
                    // try. A constructor failure is then caught by the outer catch and logged
                    // without a supplier tag.
                    case "MIK": case "1":
                        HotelSources.Miki Miki = new HotelSources.Miki();
                        try
                        {
                            // An empty hotel code skips the supplier call. A null code throws in
                            // ToString and is logged under the supplier tag.
                            if (!string.IsNullOrEmpty(Pricevalues[3].ToString()))
                                result = Miki.Price((HotelSearchRQ)Pricevalues[1], Pricevalues[3].ToString());
                        }
                        catch (Exception ex)
                        {
                            Core.Audit.Add(SearchRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "Miki");
                        }
                        break;
                    #endregion

                    #region WHL Hotel
                    case "WHL": case "4":
                        HotelSources.WHL WHL = new HotelSources.WHL();
                        try
                        {
                            if (!string.IsNullOrEmpty(Pricevalues[3].ToString()))
                                result = WHL.Price((HotelSearchRQ)Pricevalues[1], Pricevalues[3].ToString());
                        }
                        catch (Exception ex)
                        {
                            Core.Audit.Add(SearchRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "WHL");
                        }
                        break;
                    #endregion

                    #region Abreu Hotel
                    case "ABR": case "6":
                        HotelSources.Abreu ABR = new HotelSources.Abreu();
                        try
                        {
                            if (!string.IsNullOrEmpty(Pricevalues[3].ToString()))
                                result = ABR.Price((HotelSearchRQ)Pricevalues[1], Pricevalues[3].ToString());
                        }
                        catch (Exception ex)
                        {
                            Core.Audit.Add(SearchRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "Abreu");
                        }
                        break;
                    #endregion

                    #region Travco Hotel
                    case "TRV": case "7":
                        HotelSources.Travco Travco = new HotelSources.Travco();
                        try
                        {
                            if (!string.IsNullOrEmpty(Pricevalues[3].ToString()))
                                result = Travco.Price((HotelSearchRQ)Pricevalues[1], Pricevalues[3].ToString());
                        }
                        catch (Exception ex)
                        {
                            Core.Audit.Add(SearchRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "Travco");
                        }
                        break;
                    #endregion

                    #region Hotelbeds Hotel
                    // Source id 8 and "HBS" reach the same supplier as the HotelBeds case in
                    // Search.
                    case "HBS": case "8":
                        HotelSources.Hotelbeds Hotelbed = new HotelSources.Hotelbeds();
                        try
                        {
                            if (!string.IsNullOrEmpty(Pricevalues[3].ToString()))
                                result = Hotelbed.Price((HotelSearchRQ)Pricevalues[1], Pricevalues[3].ToString());
                        }
                        catch (Exception ex)
                        {
                            Core.Audit.Add(SearchRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "HotelsBeds");
                        }
                        break;
                    #endregion

                    #region Travellenda Hotel
                    case "LAN": case "12":
                        HotelSources.Travellenda Travellenda = new HotelSources.Travellenda();
                        try
                        {
                            if (!string.IsNullOrEmpty(Pricevalues[3].ToString()))
                                result = Travellenda.Price((HotelSearchRQ)Pricevalues[1], Pricevalues[3].ToString());
                        }
                        catch (Exception ex)
                        {
                            Core.Audit.Add(SearchRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "Travellanda");
                        }
                        break;
                    #endregion

                    #region W2M Hotel
                    case "W2M": case "15":
                        HotelSources.W2M W2M = new HotelSources.W2M();
                        try
                        {
                            if (!string.IsNullOrEmpty(Pricevalues[3].ToString()))
                                result = W2M.Price((HotelSearchRQ)Pricevalues[1], Pricevalues[3].ToString());
                        }
                        catch (Exception ex)
                        {
                            Core.Audit.Add(SearchRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "W2M");
                        }
                        break;
                    #endregion

                    #region DOTW Hotel
                    case "DOW": case "16":
                        HotelSources.DOTW DOTW = new HotelSources.DOTW();
                        try
                        {
                            if (!string.IsNullOrEmpty(Pricevalues[3].ToString()))
                                result = DOTW.Price((HotelSearchRQ)Pricevalues[1], Pricevalues[3].ToString());
                        }
                        catch (Exception ex)
                        {
                            Core.Audit.Add(SearchRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "DOTW");
                        }
                        break;
                    #endregion

                    #region TotalStay Hotel
                    case "TOT": case "39":
                        HotelSources.TotalStay TotalStay = new HotelSources.TotalStay();
                        try
                        {
                            if (!string.IsNullOrEmpty(Pricevalues[3].ToString()))
                                result = TotalStay.Price((HotelSearchRQ)Pricevalues[1], Pricevalues[3].ToString());
                        }
                        catch (Exception ex)
                        {
                            Core.Audit.Add(SearchRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "TotalStay");
                        }
                        break;
                    #endregion

                    #region SerhsTourism Hotel
                    case "SER": case "40":
                        HotelSources.SerhsTourism HotelSerhsTourism = new HotelSources.SerhsTourism();
                        try
                        {
                            if (!string.IsNullOrEmpty(Pricevalues[3].ToString()))
                                result = HotelSerhsTourism.Price((HotelSearchRQ)Pricevalues[1], Pricevalues[3].ToString());
                        }
                        catch (Exception ex)
                        {
                            Core.Audit.Add(SearchRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "Serhs");
                        }
                        break;
                    #endregion

                    #region ASA Hotel
                    case "ASA": case "5":
                        HotelSources.ASA ASA = new HotelSources.ASA();
                        try
                        {
                            if (!string.IsNullOrEmpty(Pricevalues[3].ToString()))
                                result = ASA.Price((HotelSearchRQ)Pricevalues[1], Pricevalues[3].ToString());
                        }
                        catch (Exception ex)
                        {
                            Core.Audit.Add(SearchRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "ASA");
                        }
                        break;
                    #endregion

                    #region RateHawk Hotel
                    // RateHawk, Olympia, Paximum, Darina, GoGlobalTravel and Infinite receive
                    // SearchRequest. The other cases cast position 1, which holds the same request
                    // object.
                    case "RHK": case "63":
                        HotelSources.RateHawk RHK = new HotelSources.RateHawk();
                        try
                        {
                            if (!string.IsNullOrEmpty(Pricevalues[3].ToString()))
                                result = RHK.Price(SearchRequest, Pricevalues[3].ToString());
                        }
                        catch (Exception ex)
                        {
                            Core.Audit.Add(SearchRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "RateHawk");
                        }
                        break;
                    #endregion

                    #region WebbedsSunHotels Hotel
                    case "WBS": case "27":
                        HotelSources.WebbedsSunHotels WebbedsSunHotels = new HotelSources.WebbedsSunHotels();
                        try
                        {
                            if (!string.IsNullOrEmpty(Pricevalues[3].ToString()))
                                result = WebbedsSunHotels.Price((HotelSearchRQ)Pricevalues[1], Pricevalues[3].ToString());
                        }
                        catch (Exception ex)
                        {
                            Core.Audit.Add(SearchRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "WebbedsSunHotels");
                        }
                        break;
                    #endregion

                    #region Olympia Hotel
                    case "OLM": case "51":
                        HotelSources.Olympia OLM = new HotelSources.Olympia();
                        try
                        {
                            if (!string.IsNullOrEmpty(Pricevalues[3].ToString()))
                                result = OLM.Price(SearchRequest, Pricevalues[3].ToString());
                        }
                        catch (Exception ex)
                        {
                            Core.Audit.Add(SearchRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "Olympia");
                        }
                        break;
                    #endregion

                    #region Paximum Hotel
                    // From Paximum on, except for HotelsPro and Restel, the supplier object is
                    // created inside the try, so constructor errors carry the supplier tag.
                    case "PXM": case "84":
                        try
                        {
                            HotelSources.Paximum Paximum = new HotelSources.Paximum();
                            if (!string.IsNullOrEmpty(Pricevalues[3].ToString()))
                                result = Paximum.Price(SearchRequest, Pricevalues[3].ToString());
                        }
                        catch (Exception ex)
                        {
                            Core.Audit.Add(SearchRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "Paximum");
                        }

                        break;
                    #endregion

                    #region Darina Hotel
                    case "DRN": case "93":
                        try
                        {
                            HotelSources.Darina DRN = new HotelSources.Darina();
                            if (!string.IsNullOrEmpty(Pricevalues[3].ToString()))
                                result = DRN.Price(SearchRequest, Pricevalues[3].ToString());
                        }
                        catch (Exception ex)
                        {
                            Core.Audit.Add(SearchRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "Darina");
                        }
                        break;
                    #endregion

                    #region GoGlobalTravel Hotel
                    case "GGT": case "83":
                        try
                        {
                            HotelSources.GoGlobalTravel GoGlobalTravel = new HotelSources.GoGlobalTravel();
                            if (!string.IsNullOrEmpty(Pricevalues[3].ToString()))
                                result = GoGlobalTravel.Price(SearchRequest, Pricevalues[3].ToString());
                        }
                        catch (Exception ex)
                        {
                            Core.Audit.Add(SearchRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "GoGlobalTravel");
                        }
                        break;
                    #endregion

                    #region Infinite Hotel
                    case "INF": case "75":
                        try
                        {
                            HotelSources.Infinite Infinite = new HotelSources.Infinite();
                            if (!string.IsNullOrEmpty(Pricevalues[3].ToString()))
                                result = Infinite.Price(SearchRequest, Pricevalues[3].ToString());
                        }
                        catch (Exception ex)
                        {
                            Core.Audit.Add(SearchRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "Infinite");
                        }
                        break;
                    #endregion

                    #region HotelsPro Hotel
                    case "PRO": case "45":
                        HotelSources.HotelsPro HotelsPro = new HotelSources.HotelsPro();
                        try
                        {
                            if (!string.IsNullOrEmpty(Pricevalues[3].ToString()))
                                result = HotelsPro.Price((HotelSearchRQ)Pricevalues[1], Pricevalues[3].ToString());
                        }
                        catch (Exception ex)
                        {
                            Core.Audit.Add(SearchRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "HotelsPro");
                        }
                        break;
                    #endregion


                    #region Restel Hotel
                    case "RST": case "34":
                        HotelSources.Restel Restel = new HotelSources.Restel();
                        try
                        {
                            if (!string.IsNullOrEmpty(Pricevalues[3].ToString()))
                                result = Restel.Price((HotelSearchRQ)Pricevalues[1], Pricevalues[3].ToString());
                        }
                        catch (Exception ex)
                        {
                            Core.Audit.Add(SearchRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "Restel");
                        }
                        break;
                    #endregion

                    #region Yalago Hotel
                    case "YAL": case "89":
                        try
                        {
                            HotelSources.Yalago Yalago = new HotelSources.Yalago();
                            if (!string.IsNullOrEmpty(Pricevalues[3].ToString()))
                                result = Yalago.Price((HotelSearchRQ)Pricevalues[1], Pricevalues[3].ToString());
                        }
                        catch (Exception ex)
                        {
                            Core.Audit.Add(SearchRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "Yalago");
                        }
                        break;
                    #endregion

                    #region Veturis Hotel
                    case "VET": case "94":
                        try
                        {
                            HotelSources.Veturis Veturis = new HotelSources.Veturis();

                            if (!string.IsNullOrEmpty(Pricevalues[3].ToString()))
                                result = Veturis.Price((HotelSearchRQ)Pricevalues[1], Pricevalues[3].ToString());
                        }
                        catch (Exception ex)
                        {
                            Core.Audit.Add(SearchRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "Veturis");
                        }
                        break;
                    #endregion

                    #region SmyRooms Hotel
                    case "SMY": case "95":
                        try
                        {
                            HotelSources.SmyRooms SmyRooms = new HotelSources.SmyRooms();

                            if (!string.IsNullOrEmpty(Pricevalues[3].ToString()))
                                result = SmyRooms.Price((HotelSearchRQ)Pricevalues[1], Pricevalues[3].ToString());
                        }
                        catch (Exception ex)
                        {
                            Core.Audit.Add(SearchRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "SmyRooms");
                        }
                        break;
                    #endregion

                    default:
                        // Unknown source ids are logged with the serialized request. The result
                        // stays empty, so nothing is merged, and finally still sets the handle.
                        Core.Audit.Add(SearchRequest.TraceId, Core.EventType.Exception.ToString(), "No Supplier Found " + Pricevalues[0].ToString().ToUpper(), Core.Common.Serialize<HotelSearchRQ>(SearchRequest), "");
                        break;
                }
                // Workers merge one at a time, under the lock that ThreadSearch holds while it reads
                // the merged response.
                if (!string.IsNullOrEmpty(result))
                lock (roomTypeAll)
                {
                    // The supplier's XML is parsed into a HotelRoomRS under the lock, so parsing
                    // and merging happen one worker at a time.
                    HotelRoomRS HotelRoomRSprice = Core.Common.Deserialize<HotelRoomRS>(result);
                    // Within one supplier, rooms are reduced to the cheapest per room type, board
                    // basis and offer. Example: two Twin rooms with the same board and offer at 70
                    // and 64 leave the one at 64. The cross-supplier step in ThreadSearch groups
                    // by room type and cancellation policy instead.
                    HotelRoomRSprice.Currency = SearchRequest.GeneralInfo.RequestedCurrency;
                    // Sort the room with price and assign it to room type new array
                    RoomsType[] rooms = HotelRoomRSprice.RoomTypes.OrderBy(p => p.TotalPrice)
                                .GroupBy(r => new { r.RoomType, r.BoardBasis, r.Offer })
                                .Select(y => y.First()).ToArray();

                    #region Add Markup for Api
                    // Markup is applied per room before merging, so ThreadSearch compares
                    // marked-up prices across suppliers. Every room gets the same percentage, so
                    // their price order does not change.
                    if (Markup != 0 && SearchRequest.Agent.AgentId != 1083)
                    {
                        if (rooms != null && rooms.Count() > 0)
                        {
                            List<RoomsType> lstrooms = new List<RoomsType>();
                            foreach (var item in rooms)
                            {
                                // The original amount keeps the supplier total before markup,
                                // as in search. Example: 120.50 stays 120.50.
                                item.OriginalAmount = item.TotalPrice;
                                // Example: 80.00 at 10 percent gives 80.00 + 8.00 = 88.00.
                                item.TotalPrice = Math.Round(item.TotalPrice + (item.TotalPrice * Markup / 100), 2);

                                // Penalties are marked up only on rooms whose CheckCNX is false,
                                // and only when charged as a first-night amount; other bases keep
                                // their values. Example: a first-night penalty of 60.00 at 10
                                // percent becomes 66.00.
                                if (!item.CheckCNX && item.CancelPolicies != null && item.CancelPolicies.CancelPenalties != null && item.CancelPolicies.CancelPenalties.Count() > 0)
                                {
                                    for (int i = 0; i <= item.CancelPolicies.CancelPenalties.Count() - 1; i++)
                                    {
                                        if (item.CancelPolicies.CancelPenalties[i].AmountPercent.BasisType == AmountPercentTypeBasisType.FirstNightAmount)
                                        {
                                            item.CancelPolicies.CancelPenalties[i].AmountPercent.Amount = Math.Round(item.CancelPolicies.CancelPenalties[i].AmountPercent.Amount + (item.CancelPolicies.CancelPenalties[i].AmountPercent.Amount * Markup / 100), 2);
                                        }
                                    }
                                }
                                lstrooms.Add(item);
                            }
                            // The list holds the same room objects, which were changed in place.
                            rooms = lstrooms.ToArray();
                        }
                    }
                    #endregion
                    HotelRoomRSprice.RoomTypes = rooms;

                    // Header fields are filled first come, first served. Whichever supplier merges
                    // first sets each empty field, and later suppliers fill only fields that are
                    // still empty, so values can come from different suppliers and vary with
                    // finishing order.
                    if (string.IsNullOrEmpty(roomRS_AllSupplier.Address))
                        roomRS_AllSupplier.Address = HotelRoomRSprice.Address;
                    if (string.IsNullOrEmpty(roomRS_AllSupplier.CheckInTime))
                        roomRS_AllSupplier.CheckInTime = HotelRoomRSprice.CheckInTime;
                    if (string.IsNullOrEmpty(roomRS_AllSupplier.CheckOutTime))
                        roomRS_AllSupplier.CheckOutTime = HotelRoomRSprice.CheckOutTime;
                    if (string.IsNullOrEmpty(roomRS_AllSupplier.CityName))
                        roomRS_AllSupplier.CityName = HotelRoomRSprice.CityName;
                    if (string.IsNullOrEmpty(roomRS_AllSupplier.CountryCode))
                        roomRS_AllSupplier.CountryCode = HotelRoomRSprice.CountryCode;
                    if (string.IsNullOrEmpty(roomRS_AllSupplier.CountryName))
                        roomRS_AllSupplier.CountryName = HotelRoomRSprice.CountryName;
                    if (string.IsNullOrEmpty(roomRS_AllSupplier.Currency))
                        roomRS_AllSupplier.Currency = HotelRoomRSprice.Currency;
                    if (string.IsNullOrEmpty(roomRS_AllSupplier.EchoToken))
                        roomRS_AllSupplier.EchoToken = HotelRoomRSprice.EchoToken;
                    if (string.IsNullOrEmpty(roomRS_AllSupplier.Email))
                        roomRS_AllSupplier.Email = HotelRoomRSprice.Email;
                    // Facilities and Images are taken only when the merged result has none yet and
                    // the supplier's list is not empty. The static-data images in ThreadSearch can
                    // still replace them afterwards.
                    if (roomRS_AllSupplier.Facilities == null && HotelRoomRSprice.Facilities.Count > 0)
                        roomRS_AllSupplier.Facilities = HotelRoomRSprice.Facilities;
                    if (string.IsNullOrEmpty(roomRS_AllSupplier.FaxNo))
                        roomRS_AllSupplier.FaxNo = HotelRoomRSprice.FaxNo;
                    // Zero counts as unset for GTCityId, SourceId and Version, and
                    // DateTime.MinValue counts as unset for TimeStamp.
                    if (roomRS_AllSupplier.GTCityId == 0 && HotelRoomRSprice.GTCityId != 0)
                        roomRS_AllSupplier.GTCityId = HotelRoomRSprice.GTCityId;

                    if (string.IsNullOrEmpty(roomRS_AllSupplier.HotelAmenities))
                        roomRS_AllSupplier.HotelAmenities = HotelRoomRSprice.HotelAmenities;
                    if (string.IsNullOrEmpty(roomRS_AllSupplier.HotelCode))
                        roomRS_AllSupplier.HotelCode = HotelRoomRSprice.HotelCode;
                    if (string.IsNullOrEmpty(roomRS_AllSupplier.HotelDescription))
                        roomRS_AllSupplier.HotelDescription = HotelRoomRSprice.HotelDescription;
                    if (string.IsNullOrEmpty(roomRS_AllSupplier.HotelName))
                        roomRS_AllSupplier.HotelName = HotelRoomRSprice.HotelName;
                    if (roomRS_AllSupplier.Images == null && HotelRoomRSprice.Images != null && HotelRoomRSprice.Images.Count() > 0)
                        roomRS_AllSupplier.Images = HotelRoomRSprice.Images;

                    if (string.IsNullOrEmpty(roomRS_AllSupplier.Latitude))
                        roomRS_AllSupplier.Latitude = HotelRoomRSprice.Latitude;
                    if (string.IsNullOrEmpty(roomRS_AllSupplier.Longitude))
                        roomRS_AllSupplier.Longitude = HotelRoomRSprice.Longitude;
                    if (string.IsNullOrEmpty(roomRS_AllSupplier.PhoneNo))
                        roomRS_AllSupplier.PhoneNo = HotelRoomRSprice.PhoneNo;
                    if (string.IsNullOrEmpty(roomRS_AllSupplier.PostCode))
                        roomRS_AllSupplier.PostCode = HotelRoomRSprice.PostCode;
                    // Rooms from every supplier accumulate in roomTypeAll.
                    foreach (RoomsType itemRoom in HotelRoomRSprice.RoomTypes)
                    {
                        roomTypeAll.Add(itemRoom);
                    }
                    // RoomTypes is replaced by a fresh snapshot after each merge, so it always
                    // holds every room merged so far, ready for ThreadSearch to reduce after the
                    // wait.
                    roomRS_AllSupplier.RoomTypes = roomTypeAll.ToArray();
                    // The merged SourceId is that of the first supplier to merge, even when rooms
                    // from several suppliers are present.
                    if (roomRS_AllSupplier.SourceId == 0)
                        roomRS_AllSupplier.SourceId = HotelRoomRSprice.SourceId;
                    if (string.IsNullOrEmpty(roomRS_AllSupplier.StarRating))
                        roomRS_AllSupplier.StarRating = HotelRoomRSprice.StarRating;
                    if (roomRS_AllSupplier.TimeStamp == DateTime.MinValue)
                        roomRS_AllSupplier.TimeStamp = HotelRoomRSprice.TimeStamp;
                    if (string.IsNullOrEmpty(roomRS_AllSupplier.TransactionIdentifier))
                        roomRS_AllSupplier.TransactionIdentifier = HotelRoomRSprice.TransactionIdentifier;
                    if (roomRS_AllSupplier.Version == 0)
                        roomRS_AllSupplier.Version = HotelRoomRSprice.Version;
                }
            }
            catch (Exception ex)
            {
                // Logs errors from parsing or merging; finally still sets the handle.
                Core.Audit.Add(SearchRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "");
            }
            finally
            {
                // Signals ThreadSearch that this supplier is finished, whether it returned rooms,
                // none, or a response that the merge above failed on.
                _autoevent[(int)Pricevalues[2]].Set();
            }
        }

        /// <summary>
        /// Check-Rates
        /// </summary>
        public string CheckRates(CheckRatesRQ pRequest)
        {
            // Calls one supplier, chosen by numeric source id, on the caller's thread, then adds
            // markup to the total and to first-night penalties. It returns the re-serialized
            // answer, or an empty string when the supplier failed or the id is unknown.
            string result = string.Empty;
            // Source ids 1, 4, 5, 6, 63 and 93 have no case here, unlike in Book and Cancel, so
            // they reach the default and get an empty result.
            switch (pRequest.Accommodation.SourceId.ToString())
            {

                #region Travco Hotel
                case "7":
                    HotelSources.Travco Travco = new HotelSources.Travco();
                    try
                    {
                        // A supplier exception is logged under the supplier tag and leaves result
                        // empty. The cases below follow the same pattern.
                        result = Travco.CheckRates(pRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(pRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "Travco");
                    }
                    break;
                #endregion

                #region Travellenda Hotel
                case "12":
                    HotelSources.Travellenda Travellenda = new HotelSources.Travellenda();
                    try
                    {
                        result = Travellenda.CheckRates(pRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(pRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "Travellanda");
                    }
                    break;
                #endregion

                #region W2M Hotel
                case "15":
                    HotelSources.W2M W2M = new HotelSources.W2M();
                    try
                    {
                        result = W2M.CheckRates(pRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(pRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "W2M");
                    }
                    break;
                #endregion

                #region DOTW Hotel
                case "16":
                    HotelSources.DOTW DOTW = new HotelSources.DOTW();
                    try
                    {
                        result = DOTW.CheckRates(pRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(pRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "DOTW");
                    }
                    break;
                #endregion

                #region TotalStay Hotel
                case "39":
                    HotelSources.TotalStay TotalStay = new HotelSources.TotalStay();
                    try
                    {
                        result = TotalStay.CheckRates(pRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(pRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "TotalStay");
                    }
                    break;
                #endregion

                #region SerhsTourism Hotel
                case "40":
                    HotelSources.SerhsTourism SerhsTourism = new HotelSources.SerhsTourism();
                    try
                    {
                        result = SerhsTourism.CheckRates(pRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(pRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "Serhs");
                    }
                    break;
                #endregion

                #region Olympia Hotel
                case "51":
                    HotelSources.Olympia Olympia = new HotelSources.Olympia();
                    try
                    {
                        result = Olympia.CheckRates(pRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(pRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "Olympia");
                    }
                    break;
                #endregion

                #region WebbedsSunHotels Hotel
                case "27":
                    HotelSources.WebbedsSunHotels WebbedsSunHotels = new HotelSources.WebbedsSunHotels();
                    try
                    {
                        result = WebbedsSunHotels.CheckRates(pRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(pRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "WebbedsSunHotels");
                    }
                    break;
                #endregion
                #region Paximum Hotel
                case "84":
                    HotelSources.Paximum Paximum = new HotelSources.Paximum();
                    try
                    {
                        result = Paximum.CheckRates(pRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(pRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "Paximum");
                    }
                    break;
                #endregion
                #region GoGlobalTravel Hotel
                case "83":
                    HotelSources.GoGlobalTravel GoGlobalTravel = new HotelSources.GoGlobalTravel();
                    try
                    {
                        result = GoGlobalTravel.CheckRates(pRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(pRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "GoGlobalTravel");
                    }
                    break;
                #endregion
                #region Infinite Hotel
                case "75":
                    HotelSources.Infinite Infinite = new HotelSources.Infinite();
                    try
                    {
                        result = Infinite.CheckRates(pRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(pRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "Infinite");
                    }
                    break;
                #endregion
                #region HotelsPro Hotel
                case "45":
                    HotelSources.HotelsPro HotelsPro = new HotelSources.HotelsPro();
                    try
                    {
                        result = HotelsPro.CheckRates(pRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(pRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "HotelsPro");
                    }
                    break;
                #endregion
                #region Restel Hotel
                case "34":
                    HotelSources.Restel Restel = new HotelSources.Restel();
                    try
                    {
                        result = Restel.CheckRates(pRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(pRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "Restel");
                    }
                    break;
                #endregion
                #region HotelBeds Hotel
                case "8":
                    HotelSources.Hotelbeds Hotelbeds = new HotelSources.Hotelbeds();
                    try
                    {
                        result = Hotelbeds.CheckRates(pRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(pRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "HotelBeds");
                    }
                    break;
                #endregion
                #region Yalago Hotel
                case "89":
                    HotelSources.Yalago Yalago = new HotelSources.Yalago();
                    try
                    {
                        result = Yalago.CheckRates(pRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(pRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "Yalago");
                    }
                    break;
                #endregion
                #region Veturis Hotel
                case "94":
                    HotelSources.Veturis Veturis = new HotelSources.Veturis();
                    try
                    {
                        result = Veturis.CheckRates(pRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(pRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "Veturis");
                    }
                    break;
                #endregion

                #region SmyRooms Hotel
                case "95":
                    HotelSources.SmyRooms SmyRooms = new HotelSources.SmyRooms();
                    try
                    {
                        result = SmyRooms.CheckRates(pRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(pRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "SmyRooms");
                    }
                    break;
                #endregion
                default:
                    // An unknown id is logged together with the serialized check-rates request.
                    Core.Audit.Add(pRequest.TraceId, Core.EventType.Exception.ToString(), "No Supplier Found " + pRequest.Accommodation.SourceId.ToString(), Core.Common.Serialize<CheckRatesRQ>(pRequest), "");
                    break;
            }
            #region Add Markup for Api
            // Markup is read from this request after the supplier call, under the same rules as in
            // ThreadSearch. If those rules are not met, the field keeps any value it already held
            // on this instance.
            if (pRequest.Markup != null && pRequest.Markup.Count > 0 && pRequest.Markup[0].MarkupPercentage != 0 && pRequest.Agent.AgentId != 1083)
                Markup = pRequest.Markup[0].MarkupPercentage;
            #endregion
            // An empty result from a failed or unknown supplier is returned as it is, as Book does.
            if (string.IsNullOrEmpty(result))
                return result;
            // The supplier's answer is parsed as CheckRatesRS and labelled with the requested
            // currency.
            var checkrates = Core.Common.Deserialize<CheckRatesRS>(result);
            checkrates.Currency = pRequest.GeneralInfo.RequestedCurrency;
            #region Add Markup for Price
            if (Markup != 0)
            {
                if (checkrates != null)
                {
                    // An empty total is left as it is. Example: "150.00" at 10 percent becomes
                    // 150.00 + 15.00 = 165.00 and is written back as text. Convert.ToDecimal
                    // parses using the current culture.
                    if (checkrates.TotalAmount != "")
                        checkrates.TotalAmount = Math.Round(Convert.ToDecimal(checkrates.TotalAmount) + (Convert.ToDecimal(checkrates.TotalAmount) * Markup / 100), 2).ToString();
                    if (checkrates.CancelPolicies != null && checkrates.CancelPolicies.CancelPenalties != null && checkrates.CancelPolicies.CancelPenalties.Count() > 0)
                    {
                        for (int i = 0; i <= checkrates.CancelPolicies.CancelPenalties.Count() - 1; i++)
                        {
                            // As in Price, only first-night penalties get markup, but here without
                            // the CheckCNX test.
                            if (checkrates.CancelPolicies.CancelPenalties[i].AmountPercent.BasisType == AmountPercentTypeBasisType.FirstNightAmount)
                            {
                                checkrates.CancelPolicies.CancelPenalties[i].AmountPercent.Amount = Math.Round(checkrates.CancelPolicies.CancelPenalties[i].AmountPercent.Amount + (checkrates.CancelPolicies.CancelPenalties[i].AmountPercent.Amount * Markup / 100), 2);
                            }
                        }
                    }
                }
            }
            #endregion
            // The marked-up object is serialized back to CheckRatesRS XML for the caller.
            result = Core.Common.Serialize<CheckRatesRS>(checkrates);
            return result;
        }
        /// <summary>
        /// Book
        /// </summary>
        public string Book(HotelBookRQ pRequest)
        {
            // Books with one supplier chosen by numeric source id, using the same 23 ids as Price
            // and Cancel, then passes the answer through the markup step below.
            string result = string.Empty;
            // Convert.ToString turns the source id into text such as "8" to match the case labels.
            switch (Convert.ToString(pRequest.Accommodation.SourceId))
            {

                #region Miki Hotel
                case "1":
                    HotelSources.Miki Miki = new HotelSources.Miki();
                    try
                    {
                        // A supplier exception is logged under the supplier tag and leaves result
                        // empty; each case below does the same.
                        result = Miki.Book(pRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(pRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "Miki");
                    }
                    break;
                #endregion

                #region WHL Hotel
                case "4":
                    HotelSources.WHL WHL = new HotelSources.WHL();
                    try
                    {
                        result = WHL.Book(pRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(pRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "WHL");
                    }
                    break;
                #endregion
                #region ASA Hotel
                case "5":
                    HotelSources.ASA ASA = new HotelSources.ASA();
                    try
                    {
                        result = ASA.Book(pRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(pRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "ASA");
                    }
                    break;
                #endregion

                #region Abreu Hotel
                case "6":
                    HotelSources.Abreu ABR = new HotelSources.Abreu();
                    try
                    {
                        result = ABR.Book(pRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(pRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "Abreu");
                    }
                    break;
                #endregion

                #region Travco Hotel
                case "7":
                    HotelSources.Travco Travco = new HotelSources.Travco();
                    try
                    {
                        result = Travco.Book(pRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(pRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "Travco");
                    }
                    break;
                #endregion

                #region Hotelbeds Hotel
                case "8":
                    HotelSources.Hotelbeds Hotelbed = new HotelSources.Hotelbeds();
                    try
                    {
                        result = Hotelbed.Book(pRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(pRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "HotelBeds");
                    }
                    break;
                #endregion

                #region Travellenda Hotel
                case "12":
                    HotelSources.Travellenda Travellenda = new HotelSources.Travellenda();
                    try
                    {
                        result = Travellenda.Book(pRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(pRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "Travellanda");
                    }
                    break;
                #endregion

                #region W2M Hotel
                case "15":
                    HotelSources.W2M W2M = new HotelSources.W2M();
                    try
                    {
                        result = W2M.Book(pRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(pRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "W2M");
                    }
                    break;
                #endregion

                #region DOTW Hotel
                case "16":
                    HotelSources.DOTW DOTW = new HotelSources.DOTW();
                    try
                    {
                        result = DOTW.Book(pRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(pRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "DOTW");
                    }
                    break;
                #endregion

                #region TotalStay Hotel
                case "39":
                    HotelSources.TotalStay TotalStay = new HotelSources.TotalStay();
                    try
                    {
                        result = TotalStay.Book(pRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(pRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "TotalStay");
                    }
                    break;
                #endregion

                #region SerhsTourism Hotel
                case "40":
                    HotelSources.SerhsTourism SerhsTourism = new HotelSources.SerhsTourism();
                    try
                    {
                        result = SerhsTourism.Book(pRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(pRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "Serhs");
                    }
                    break;
                #endregion

                #region WebbedsSunHotels Hotel
                case "27":
                    HotelSources.WebbedsSunHotels WebbedsSunHotels = new HotelSources.WebbedsSunHotels();
                    try
                    {
                        result = WebbedsSunHotels.Book(pRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(pRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "WebbedsSunHotels");
                    }
                    break;
                #endregion

                #region RateHawk Hotel
                case "63":
                    HotelSources.RateHawk RHK = new HotelSources.RateHawk();
                    try
                    {
                        result = RHK.Book(pRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(pRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "RateHawk");
                    }
                    break;
                #endregion

                #region Olympia Hotel
                case "51":
                    HotelSources.Olympia Olympia = new HotelSources.Olympia();
                    try
                    {
                        result = Olympia.Book(pRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(pRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "Olympia");
                    }
                    break;
                #endregion

                #region Paximum Hotel
                case "84":
                    HotelSources.Paximum Paximum = new HotelSources.Paximum();
                    try
                    {
                        result = Paximum.Book(pRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(pRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "Paximum");
                    }
                    break;
                #endregion

                #region Darina Hotel
                case "93":
                    HotelSources.Darina Darina = new HotelSources.Darina();
                    try
                    {
                        result = Darina.Book(pRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(pRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "Darina");
                    }
                    break;
                #endregion
                #region GoGlobalTravel Hotel
                case "83":
                    HotelSources.GoGlobalTravel GoGlobalTravel = new HotelSources.GoGlobalTravel();
                    try
                    {
                        result = GoGlobalTravel.Book(pRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(pRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "GoGlobalTravel");
                    }
                    break;
                #endregion
                #region Infinite Hotel
                case "75":
                    HotelSources.Infinite Infinite = new HotelSources.Infinite();
                    try
                    {
                        result = Infinite.Book(pRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(pRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "Infinite");
                    }
                    break;
                #endregion
                #region HotelsPro Hotel
                case "45":
                    HotelSources.HotelsPro HotelsPro = new HotelSources.HotelsPro();
                    try
                    {
                        result = HotelsPro.Book(pRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(pRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "HotelsPro");
                    }
                    break;
                #endregion
                #region Restel Hotel
                case "34":
                    HotelSources.Restel Restel = new HotelSources.Restel();
                    try
                    {
                        result = Restel.Book(pRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(pRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "Restel");
                    }
                    break;
                #endregion
                #region Yalago Hotel
                case "89":
                    HotelSources.Yalago Yalago = new HotelSources.Yalago();
                    try
                    {
                        result = Yalago.Book(pRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(pRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "Yalago");
                    }
                    break;
                #endregion
                #region Veturis Hotel
                case "94":
                    HotelSources.Veturis Veturis = new HotelSources.Veturis();
                    try
                    {
                        result = Veturis.Book(pRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(pRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "veturis");
                    }
                    break;
                #endregion

                #region SmyRooms Hotel
                case "95":
                    HotelSources.SmyRooms SmyRooms = new HotelSources.SmyRooms();
                    try
                    {
                        result = SmyRooms.Book(pRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(pRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "SmyRooms");
                    }
                    break;
                #endregion
                default:
                    // An unknown id is logged together with the serialized booking request.
                    Core.Audit.Add(pRequest.TraceId, Core.EventType.Exception.ToString(), "No Supplier Found " + pRequest.Accommodation.SourceId.ToString(), Core.Common.Serialize<HotelBookRQ>(pRequest), "");
                    break;
            }
            #region Add Markup for Book
            // Parsing, currency labelling and markup share one try. Any failure is logged under
            // the "BookingMarkupError" tag, and the supplier's string is returned unchanged.
            try
            {
                HotelBookRS HBRSObj = Core.Common.Deserialize<HotelBookRS>(result);
                // A null parse leaves result exactly as the supplier returned it.
                if (HBRSObj != null)
                {
                    HBRSObj.Currency = pRequest.GeneralInfo.RequestedCurrency;
                    // Book never sets Markup; it uses the value left by an earlier ThreadSearch or
                    // CheckRates on this instance. Only first-night penalties are raised, not a
                    // total. Example: a first-night penalty of 100.00 at 5 percent becomes 105.00.
                    if (Markup != 0)
                    {
                        if (HBRSObj.CancelPolicies != null && HBRSObj.CancelPolicies.CancelPenalties != null && HBRSObj.CancelPolicies.CancelPenalties.Count() > 0)
                        {
                            for (int i = 0; i <= HBRSObj.CancelPolicies.CancelPenalties.Count() - 1; i++)
                            {
                                if (HBRSObj.CancelPolicies.CancelPenalties[i].AmountPercent.BasisType == AmountPercentTypeBasisType.FirstNightAmount)
                                    HBRSObj.CancelPolicies.CancelPenalties[i].AmountPercent.Amount = Math.Round(HBRSObj.CancelPolicies.CancelPenalties[i].AmountPercent.Amount + (HBRSObj.CancelPolicies.CancelPenalties[i].AmountPercent.Amount * Markup / 100), 2);
                            }
                        }
                    }
                    // Re-serialized only after a successful parse, carrying the requested currency
                    // and any marked-up penalties.
                    result = Core.Common.Serialize<HotelBookRS>(HBRSObj);
                }
            }
            catch (Exception ex) { Core.Audit.Add(pRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "BookingMarkupError"); }
            #endregion
            return result;
        }
        /// <summary>
        /// Cancel
        /// </summary>
        public string Cancel(HotelCancelRQRS CancelRequest)
        {
            // Cancels with one supplier chosen by numeric source id and returns its answer
            // unchanged, with no markup and no currency label. An empty string means the supplier
            // failed or the id is unknown.
            string result = string.Empty;
            // The case list matches Book: the same 23 numeric source ids.
            switch (Convert.ToString(CancelRequest.SourceId))
            {

                #region Miki Hotel
                case "1":
                    HotelSources.Miki Miki = new HotelSources.Miki();
                    try
                    {
                        // Each supplier's CancelBookingRQRS receives the whole cancel request,
                        // which also carries the source id and trace id used here.
                        result = Miki.CancelBookingRQRS(CancelRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(CancelRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "Miki");
                    }
                    break;
                #endregion

                #region WHL Hotel
                case "4":
                    HotelSources.WHL WHL = new HotelSources.WHL();
                    try
                    {
                        result = WHL.CancelBookingRQRS(CancelRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(CancelRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "WHL");
                    }
                    break;
                #endregion

                #region Abreu Hotel
                case "6":
                    HotelSources.Abreu ABR = new HotelSources.Abreu();
                    try
                    {
                        result = ABR.CancelBookingRQRS(CancelRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(CancelRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "Abreu");
                    }
                    break;
                #endregion

                #region Travco Hotel
                case "7":
                    HotelSources.Travco Travco = new HotelSources.Travco();
                    try
                    {
                        result = Travco.CancelBookingRQRS(CancelRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(CancelRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "Travco");
                    }
                    break;
                #endregion

                #region Hotelbeds Hotel
                case "8":
                    HotelSources.Hotelbeds Hotelbed = new HotelSources.Hotelbeds();
                    try
                    {
                        result = Hotelbed.CancelBookingRQRS(CancelRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(CancelRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "HotelBeds");
                    }
                    break;
                #endregion

                #region Travellenda Hotel
                case "12":
                    HotelSources.Travellenda Travellenda = new HotelSources.Travellenda();
                    try
                    {
                        result = Travellenda.CancelBookingRQRS(CancelRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(CancelRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "Travellenda");
                    }
                    break;
                #endregion

                #region W2M Hotel
                case "15":
                    HotelSources.W2M W2M = new HotelSources.W2M();
                    try
                    {
                        result = W2M.CancelBookingRQRS(CancelRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(CancelRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "W2M");
                    }
                    break;
                #endregion

                #region DOTW Hotel
                case "16":
                    HotelSources.DOTW DOTW = new HotelSources.DOTW();
                    try
                    {
                        result = DOTW.CancelBookingRQRS(CancelRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(CancelRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "DOTW");
                    }
                    break;
                #endregion

                #region TotalStay Hotel
                case "39":
                    HotelSources.TotalStay TotalStay = new HotelSources.TotalStay();
                    try
                    {
                        result = TotalStay.CancelBookingRQRS(CancelRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(CancelRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "TotalStay");
                    }
                    break;
                #endregion

                #region SerhsTourism Hotel
                case "40":
                    HotelSources.SerhsTourism SerhsTourism = new HotelSources.SerhsTourism();
                    try
                    {
                        result = SerhsTourism.CancelBookingRQRS(CancelRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(CancelRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "Serhs");
                    }
                    break;
                #endregion

                #region ASA Hotel
                case "5":
                    HotelSources.ASA ASA = new HotelSources.ASA();
                    try
                    {
                        result = ASA.CancelBookingRQRS(CancelRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(CancelRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "ASA");
                    }
                    break;
                #endregion

                #region RateHawk Hotel
                case "63":
                    HotelSources.RateHawk RHK = new HotelSources.RateHawk();
                    try
                    {
                        result = RHK.CancelBookingRQRS(CancelRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(CancelRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "RateHawk");
                    }
                    break;
                #endregion

                #region Olympia Hotel
                case "51":
                    HotelSources.Olympia Olympia = new HotelSources.Olympia();
                    try
                    {
                        result = Olympia.CancelBookingRQRS(CancelRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(CancelRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "Olympia");
                    }
                    break;
                #endregion

                #region WebbedsSunHotels Hotel
                case "27":
                    HotelSources.WebbedsSunHotels WebbedsSunHotels = new HotelSources.WebbedsSunHotels();
                    try
                    {
                        result = WebbedsSunHotels.CancelBookingRQRS(CancelRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(CancelRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "WebbedsSunHotels");
                    }
                    break;
                #endregion
                #region Paximum Hotel
                case "84":
                    HotelSources.Paximum Paximum = new HotelSources.Paximum();
                    try
                    {
                        result = Paximum.CancelBookingRQRS(CancelRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(CancelRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "Paximum");
                    }
                    break;
                #endregion
                #region GoGlobalTravel Hotel
                case "83":
                    HotelSources.GoGlobalTravel GoGlobalTravel = new HotelSources.GoGlobalTravel();
                    try
                    {
                        result = GoGlobalTravel.CancelBookingRQRS(CancelRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(CancelRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "GoGlobalTravel");
                    }
                    break;
                #endregion
                #region Darina Hotel
                case "93":
                    HotelSources.Darina Darina = new HotelSources.Darina();
                    try
                    {
                        result = Darina.CancelBookingRQRS(CancelRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(CancelRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "Darina");
                    }
                    break;
                #endregion
                #region Infinite Hotel
                case "75":
                    HotelSources.Infinite Infinite = new HotelSources.Infinite();
                    try
                    {
                        result = Infinite.CancelBookingRQRS(CancelRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(CancelRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "Infinite");
                    }
                    break;
                #endregion
                #region HotelsPro Hotel
                case "45":
                    HotelSources.HotelsPro HotelsPro = new HotelSources.HotelsPro();
                    try
                    {
                        result = HotelsPro.CancelBookingRQRS(CancelRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(CancelRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "HotelsPro");
                    }
                    break;
                #endregion
                #region Restel Hotel
                case "34":
                    HotelSources.Restel Restel = new HotelSources.Restel();
                    try
                    {
                        result = Restel.CancelBookingRQRS(CancelRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(CancelRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "Restel");
                    }
                    break;
                #endregion
                #region Yalago Hotel
                case "89":
                    HotelSources.Yalago Yalago = new HotelSources.Yalago();
                    try
                    {
                        result = Yalago.CancelBookingRQRS(CancelRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(CancelRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "Yalago");
                    }
                    break;
                #endregion
                #region Veturis Hotel
                case "94":
                    HotelSources.Veturis Veturis = new HotelSources.Veturis();
                    try
                    {
                        result = Veturis.CancelBookingRQRS(CancelRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(CancelRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "veturis");
                    }
                    break;
                #endregion
                #region SmyRooms Hotel
                case "95":
                    HotelSources.SmyRooms SmyRooms = new HotelSources.SmyRooms();
                    try
                    {
                        result = SmyRooms.CancelBookingRQRS(CancelRequest);
                    }
                    catch (Exception ex)
                    {
                        Core.Audit.Add(CancelRequest.TraceId, Core.EventType.Exception.ToString(), ex.Message, ex.ToString(), "SmyRooms");
                    }
                    break;
                #endregion
                default:
                    // An unknown id is logged together with the serialized cancel request.
                    Core.Audit.Add(CancelRequest.TraceId, Core.EventType.Exception.ToString(), "No Supplier Found " + CancelRequest.SourceId.ToString(), Core.Common.Serialize<HotelCancelRQRS>(CancelRequest), "");
                    break;
            }
            return result;
        }

        /// <summary>
        /// Returns the static-data rows for a numeric hotel id. ThreadSearch reads images, check-in
        /// and check-out times from columns 0, 1 and 2 of the first row.
        /// </summary>
        private DataTable GetHotelImagesFromDB(int GTHotelId)
        {
            HotelStaticData _hInfo = new HotelStaticData();
            return _hInfo.GetHotelImages(GTHotelId);
        }
    }
}
