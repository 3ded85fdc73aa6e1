global using XhsAutoReplyLog = Ixtavik.Client.Core.Entitys.AutoReplyLog<Ixtavik.Client.Example.XhsShopDbContextLocator>;
global using XhsOrderImMsgEntity = Ixtavik.Client.Core.Entitys.OrderImMsg<Ixtavik.Client.Example.XhsShopDbContextLocator>;
global using XhsUserInfo = Ixtavik.Client.Core.Entitys.UserInfo<Ixtavik.Client.Example.XhsClientDbContextLocator>;
