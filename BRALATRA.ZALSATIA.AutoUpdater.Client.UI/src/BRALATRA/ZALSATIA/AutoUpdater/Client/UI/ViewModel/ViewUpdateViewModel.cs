/*
 * Holds the one shared set of available updates shown on the result page and reports progress to
 * listeners through the UpdateTooltip event. CheckForUpdateAvailable fetches pending updates from
 * AutoUpdaterVCM and downloads the non-network ones. It then drops failed downloads and products
 * not marked for checking locally, and sets the label and tooltip. UpdateProductList and
 * UpdateTaskbarIcon later narrow that same _prods list, resetting the label and tooltip when
 * nothing is left. Each tooltip change is followed by raising UpdateTooltip.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.ServiceModel;
using BRALATRA.ZALSATIA.AutoUpdater.Client.UI.Properties;
using BRALATRA.ZALSATIA.AutoUpdater.Client.Utilities;
using BRALATRA.ZALSATIA.AutoUpdater.Service.ServiceClient.VCMWrapper;

namespace BRALATRA.ZALSATIA.AutoUpdater.Client.UI.ViewModel
{
	//This class will be used to bind the updates info to the result page (ViewUpdate page.)
	public sealed class ViewUpdateViewModel 
	{
		private const string CLASSNAME = "ViewUpdateViewModel";
		/// <summary>
		/// Created once by the static initializer, and the private constructor leaves GetInstance
		/// as the only way in, so ProductViewModel and the UI share this state.
		/// </summary>
		private static ViewUpdateViewModel _instance = new ViewUpdateViewModel();
		private string _labelInfo = Resources.ViewUpdateNoProd;
		private string _tooltip = Resources.DefaultTooltip;
		public List<ProductInfo> _prods = new List<ProductInfo>();
		private const double listBoxViewUpdateHeight = 90;
		private double listBoxViewUpdatesHeight = listBoxViewUpdateHeight;
		public int updateAvailableCount = 0;
		public event TooltipUpdaterHandler UpdateTooltip;
		public EventArgs e;

		public delegate void TooltipUpdaterHandler(ViewUpdateViewModel obj, EventArgs e);

		private ViewUpdateViewModel() { }

		public double ListBoxViewUpdatesHeight
		{
			get { return listBoxViewUpdatesHeight; }
			set { listBoxViewUpdatesHeight = value; }
		}

		public List<ProductInfo> Products
		{
			get
			{
				return _prods;
			}
			set
			{
				_prods = value;
				if (_prods.Count == 0)
				{
					_labelInfo = Resources.ViewUpdateNoProd;
				}
				else
				{
					_labelInfo = Resources.ViewUpdateDefault;
				}
			}
		}

		public static ViewUpdateViewModel GetInstance
		{
			get
			{
				return _instance;
			}
		}

		public string GetLabel
		{
			get
			{
				return _labelInfo;
			}
		}

		public string Tooltip
		{
			get
			{
				return _tooltip;
			}
			set
			{
				_tooltip = value;
			}
		}

		public void CheckForUpdateAvailable()
		{
			try
			{
				List<ProductInfo> prodlist = new List<ProductInfo>();
				AutoUpdaterVCM autoUpCmVcm = new AutoUpdaterVCM();
				Tooltip = Resources.UpdateTooltip;
				// UpdateTooltip is raised directly, so a handler must be attached before this
				// method runs or the call throws NullReferenceException.
				UpdateTooltip(this, e);
				prodlist = autoUpCmVcm.GetProductUpdateDetails();
				DownloadWebClient myDownloadWebClient = new DownloadWebClient();
				List<string> productIds = new List<string>(); ;
				if (prodlist.Count > 0)
				{
					if (prodlist.Count > 4)
					{
						// Adds 23 units for each update beyond four, e.g. six updates give 90 + 2
						// * 23 = 136.
						ListBoxViewUpdatesHeight = listBoxViewUpdateHeight + (prodlist.Count - 4) * 23;
					}
					else
					{
						ListBoxViewUpdatesHeight = listBoxViewUpdateHeight;
					}

					Tooltip = Resources.DownloadingTooltip;
					UpdateTooltip(this, e);
					foreach (ProductInfo prodInfo in prodlist)
					{
						if (!prodInfo.IsNetworkUpdate)
						{
							string downloadpath = CommonFunction.GetDownloadPathValue(prodInfo.DownLoadpath, prodInfo.ProdName);
							try
							{
								if (File.Exists(downloadpath))
								{
									File.Delete(downloadpath);
								}
								myDownloadWebClient.DownloadFile(new Uri(prodInfo.DownLoadUrl), downloadpath);
							}
							catch (IOException ioEx)
							{
								Logger.LogException(CLASSNAME, MethodBase.GetCurrentMethod().Name, ioEx);
								// Failed products are remembered by id and filtered out below, and
								// unlike the other two handlers, an IOException leaves the file at
								// downloadpath in place.
								productIds.Add(prodInfo.ProdID);
							}
							catch (WebException webex)
							{
								Logger.LogException(CLASSNAME, MethodBase.GetCurrentMethod().Name, webex);
								File.Delete(downloadpath);
								productIds.Add(prodInfo.ProdID);
							}
							catch(Exception ex)
							{
								Logger.LogException(CLASSNAME, MethodBase.GetCurrentMethod().Name, ex);
								File.Delete(downloadpath);
								productIds.Add(prodInfo.ProdID);
							}
							// The computed path is stored even when the download failed, and those
							// products are dropped by the filter that follows.
							prodInfo.DownLoadpath = downloadpath;
						}
					}
				}
				var filtered =
				from Pinfo in prodlist
				where (!productIds.Contains(Pinfo.ProdID))
				select Pinfo;
				_prods = filtered.ToList();
				List<ProductInfo> _productDetails = VCMWrapperCommon.GetProductDetails();
				// Keeps only updates whose product is marked CheckForUpdate in the local details,
				// and a product id listed more than once there yields the update more than once.
				var joindResult = from Pinfo in _prods
								  join checkinfo in _productDetails on Pinfo.ProdID equals checkinfo.ProdID
								  where checkinfo.CheckForUpdate == true
								  select Pinfo;
				_prods = joindResult.ToList();

				if (_prods.Count == 0)
				{
					_labelInfo = Resources.ViewUpdateNoProd;
					Tooltip = Resources.DefaultTooltip;
					ListBoxViewUpdatesHeight = listBoxViewUpdateHeight;
				}
				else
				{
					_labelInfo = Resources.ViewUpdateDefault;
					Tooltip = Resources.DownloadComplete;
				}
				// On success listeners are notified here and again in finally, so they get two
				// events with the same tooltip.
				UpdateTooltip(this, e);
			}
			catch (TimeoutException timeout)
			{
				Tooltip = Resources.DefaultTooltip;
				Logger.LogException(CLASSNAME, MethodBase.GetCurrentMethod().Name, timeout);
				// Failures reset the tooltip, are logged and rethrown to the caller, and finally
				// still raises the event so the default tooltip is shown.
				throw;
			}
			catch (CommunicationException commException)
			{
				Tooltip = Resources.DefaultTooltip;
				Logger.LogException(CLASSNAME, MethodBase.GetCurrentMethod().Name, commException);
				throw;
			}
			catch (Exception ex)
			{
				Tooltip = Resources.DefaultTooltip;
				Logger.LogException(CLASSNAME, MethodBase.GetCurrentMethod().Name, ex);
				throw;
			}
			finally
			{
				UpdateTooltip(this, e);
			}
		}

		public void UpdateProductList(String prodIds)
		{
			try
			{
				// Only updates whose id appears in the comma list survive, and an empty list
				// becomes one empty id, which matches no product with a non-empty id.
				string[] prods = prodIds.Split(',');
				var filtered =
				from Pinfo in _prods
				where prods.Contains(Pinfo.ProdID)
				select Pinfo;
				_prods = filtered.ToList();
				if (_prods.Count == 0)
				{
					_labelInfo = Resources.ViewUpdateNoProd;
                    // The tooltip is reset only when it still reports a completed download, so any
                    // in-progress status is left alone.
                    if (Tooltip == Resources.DownloadComplete)
                    {
						Tooltip = Resources.DefaultTooltip;
						UpdateTooltip(this, e);
					}

				}
			}
			catch (Exception ex)
			{
				Logger.LogException(CLASSNAME, MethodBase.GetCurrentMethod().Name, ex);
			}
		}
		public void UpdateTaskbarIcon()
		{
			try
			{
				var filtered =
				from Pinfo in _prods
				where Pinfo.CheckForUpdate == true
				select Pinfo;
				_prods = filtered.ToList();
				if (_prods.Count == 0)
				{
					_labelInfo = Resources.ViewUpdateNoProd;
					if (Tooltip == Resources.DownloadComplete)
					{
						Tooltip = Resources.DefaultTooltip;
						UpdateTooltip(this, e);
					}

				}
			}
			catch (Exception ex)
			{
				Logger.LogException(CLASSNAME, MethodBase.GetCurrentMethod().Name, ex);
			}
		}
	}
}
