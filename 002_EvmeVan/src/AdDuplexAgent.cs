using UnityEngine;
using PelroLia.MetroAdDuplex;

/// <summary>
/// Metro ad duplex agent. 마이크로소프트의 Window Store에도 출시하는 게임의 경우
/// metro ad duplex plugin에 대한 다운로드 및 스크립트 설정이 필요하다.
/// </summary>
public class AdDuplexAgent
{
    protected static AdDuplexAgent m_instance;
    protected bool m_runnable;
    protected bool m_isBannerInit;

    /// <summary>
    /// Only the three Metro players count as runnable. The flag is fixed at construction.
    /// </summary>
    public AdDuplexAgent()
    {
        if ((Application.platform == RuntimePlatform.MetroPlayerX86) ||
            (Application.platform == RuntimePlatform.MetroPlayerX64) ||
            (Application.platform == RuntimePlatform.MetroPlayerARM))
        {
            m_runnable = true;
        }
        else
        {
            m_runnable = false;
        }
    }

    public static AdDuplexAgent Instance
    {
        get
        {
            if (m_instance == null)
            {
                createInstanceIfNeed();
            }

            return m_instance;
        }
    }

    public static void createInstanceIfNeed()
    {
        if(m_instance == null)
        {
            m_instance = new AdDuplexAgent();
        }
    }

    /// <summary>
    /// 배너 설정하기.
    /// 배너 ID는 애드듀플렉스 홈페이지에서 확인할 수 있다.
    /// </summary>
    public void initBanner(string _appId)
    {
        // The banner is created at most once. deleteBanner clears the flag so it can be created
        // again.
        if (m_runnable == false || m_isBannerInit)
        {
            return;
        }

        Debug.Log("AdDuplex AppId : " + _appId);

        AdDuplexPlugin.CreateAd(new AdDuplexConfig
        {    
            AppId = _appId,
            HorizontalAlignment = AdDuplexHorizontalAlignment.Center,
            VerticalAlignment = AdDuplexVerticalAlignment.Bottom,         
            IsTest = LogUtil.m_isDebugOn
        });

        m_isBannerInit = true;
    }

    /// <summary>
    /// 광고 숨기기
    /// </summary>
    public void hideBanner()
    {
        if (m_runnable == false || m_isBannerInit == false)
        {
            return;
        }

        AdDuplexPlugin.HideAd(null);  
    }

    /// <summary>
    /// 광고 보여주기
    /// </summary>
    public void showBanner()
    {
        if (m_runnable == false || m_isBannerInit == false)
        {
            return;
        }

        AdDuplexPlugin.ShowAd(null);     
    }

    /// <summary>
    /// 광고 제거
    /// </summary>
    public void deleteBanner()
    {
        if (m_runnable == false || m_isBannerInit == false)
        {
            return;
        }

        // Resetting the flag makes hide and show no-ops until the next initBanner.
        AdDuplexPlugin.RemoveAd(null);
        m_isBannerInit = false;
    }
}
