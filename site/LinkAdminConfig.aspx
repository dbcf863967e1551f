<%@ Page Language="C#" Inherits="LinkAdminConfig" %><% HandleAction(); %>
