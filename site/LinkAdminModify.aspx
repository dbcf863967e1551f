<%@ Page Language="C#" Inherits="LinkAdminModify" %><% HandleAction(); %>
