<%@ Page Language="C#" Inherits="LinkAdminList" %><% HandleAction(); %>
